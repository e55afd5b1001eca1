// Stand-in for Google reCAPTCHA (a sign-in/bot-check service, not rebuilt here): a
// grecaptcha.execute(siteKey, {action}) script whose token names the site key, and a siteverify
// endpoint that answers success only for the configured secret and a token of the configured site key.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace RecaptchaStandIn;

public static class RecaptchaStandInExtensions
{
    public const string ScriptPath = "/recaptcha-standin/api.js";
    public const string VerifyPath = "/recaptcha-standin/siteverify";

    private const string Script = """
        window.grecaptcha = {
            ready: function (callback) { callback(); },
            execute: function (siteKey, options) {
                var action = (options && options.action) || "";
                return Promise.resolve("standin:" + siteKey + ":" + action + ":" + Math.random().toString(36).slice(2));
            }
        };
        """;

    public static IEndpointRouteBuilder MapRecaptchaStandIn(this IEndpointRouteBuilder app, string siteKey, string secretKey)
    {
        app.MapGet(ScriptPath, () => Results.Text(Script, "text/javascript"));
        app.MapPost(VerifyPath, async (HttpRequest request, ILogger<SiteVerify> logger) =>
        {
            var form = await request.ReadFormAsync();
            var secret = form["secret"].ToString();
            var response = form["response"].ToString();
            var errors = new List<string>();
            if (secret.Length == 0) errors.Add("missing-input-secret");
            else if (secret != secretKey) errors.Add("invalid-input-secret");
            if (response.Length == 0) errors.Add("missing-input-response");
            else if (!response.StartsWith($"standin:{siteKey}:", StringComparison.Ordinal)) errors.Add("invalid-input-response");
            logger.LogInformation("reCAPTCHA: siteverify of {Token}: {Result}", response, errors.Count == 0 ? "success" : string.Join(",", errors));
            return Results.Json(new Dictionary<string, object> { ["success"] = errors.Count == 0, ["error-codes"] = errors });
        });
        return app;
    }

    /// <summary>Names the siteverify endpoint's log.</summary>
    public sealed class SiteVerify;
}
