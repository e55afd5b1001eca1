using Microsoft.AspNetCore.Components;

namespace TELTATRO.Identity.UI.BlazorComponents.EndUser
{
    public partial class LoginComponent
    {
        [Parameter]
        public string? RedirectURL { get; set; }

        [Inject] private NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Runs on every render, not only the first. It forces a full page load to the Login
        /// endpoint with RedirectURL appended unencoded.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            var url = $"Login?redirectUri={RedirectURL}";
            NavigationManager.NavigateTo(url, true);
            await base.OnAfterRenderAsync(firstRender);
        }
    }
}
