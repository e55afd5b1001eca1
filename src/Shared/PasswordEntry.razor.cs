using Microsoft.AspNetCore.Components;

namespace TELTATRO.Identity.UI.BlazorComponents.Shared
{
    /// <summary>
    /// A labelled password input that hands each change on as the user types.
    /// </summary>
    public partial class PasswordEntry
    {
        [Parameter] public string? NewPassword { get; set; }
        [Parameter] public EventCallback<string> NewPasswordChanged { get; set; }

        private Task OnInput(ChangeEventArgs args) => NewPasswordChanged.InvokeAsync(args.Value?.ToString() ?? string.Empty);
    }
}
