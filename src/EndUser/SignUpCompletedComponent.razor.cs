/*
 * Code-behind giving the sign-up completed view an optional Email parameter.
 */
using Microsoft.AspNetCore.Components;

namespace TELTATRO.Identity.UI.BlazorComponents.EndUser
{
    public partial class SignUpCompletedComponent
    {
        [Parameter]
        public string? Email { get; set; }
    }
}
