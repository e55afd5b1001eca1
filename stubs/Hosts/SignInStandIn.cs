// Stand-in for the sign-in service (an OpenID Connect server is not rebuilt here): every request is
// signed in as the user named in configuration, and /Login returns straight to its redirectUri.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using TELTATRO.Identity.Client.Admin;

namespace SignInStandIn;

public class SignInStandInOptions : AuthenticationSchemeOptions
{
    /// <summary>The user name of the identity stand-in's user that every request is signed in as.</summary>
    public string UserName { get; set; } = "";
}

public class SignInStandInHandler(
    IOptionsMonitor<SignInStandInOptions> options, ILoggerFactory logger, UrlEncoder encoder, InMemoryIdentityService identity)
    : AuthenticationHandler<SignInStandInOptions>(options, logger, encoder)
{
    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var userID = identity.FindUserID(Options.UserName);
        if (userID == null) return Task.FromResult(AuthenticateResult.Fail($"No user named {Options.UserName}."));
        var principal = new ClaimsPrincipal(new ClaimsIdentity(
            [new Claim("sub", userID), new Claim("name", Options.UserName)], Scheme.Name, "name", ClaimTypes.Role));
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, Scheme.Name)));
    }
}

public static class SignInStandInExtensions
{
    public const string Scheme = "SignInStandIn";

    public static AuthenticationBuilder AddSignInStandIn(this IServiceCollection services, string userName) =>
        services.AddAuthentication(Scheme)
            .AddScheme<SignInStandInOptions, SignInStandInHandler>(Scheme, o => o.UserName = userName);

    /// <summary>/Login?redirectUri=… sends the browser back to the redirectUri on this site.</summary>
    public static IEndpointConventionBuilder MapSignInStandIn(this IEndpointRouteBuilder app) =>
        app.MapGet("/Login", (string? redirectUri, ILogger<SignInStandInOptions> logger) =>
        {
            logger.LogInformation("Sign-in: /Login asked to return to {RedirectUri}", redirectUri);
            return Results.Redirect(Uri.IsWellFormedUriString(redirectUri, UriKind.Relative) ? redirectUri! : "/");
        });
}
