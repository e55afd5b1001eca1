/*
 * Reads a user's identifier from claims, preferring "sub" over the name-identifier claim.
 */
using System.Security.Claims;

namespace TELTATRO.Identity.UI.BlazorComponents.Extensions
{
    internal static class ClaimsPrincipalExtensions
    {

        public static string GetUserID(this ClaimsPrincipal principal)
        {
            // Yields null when neither claim is present.
            return principal.FindFirstValue("sub") ?? principal.FindFirstValue(ClaimTypes.NameIdentifier);
        }

    }
}
