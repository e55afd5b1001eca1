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
        /// endpoint with RedirectURL appended as one encoded query value.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            var url = $"Login?redirectUri={Uri.EscapeDataString(RedirectURL ?? "")}";
            NavigationManager.NavigateTo(url, true);
            await base.OnAfterRenderAsync(firstRender);
        }
    }
}
