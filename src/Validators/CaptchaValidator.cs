/*
 * Posts the token and the configured secret as a form to the configured verify address, then
 * parses the JSON reply and throws InvalidOperationException, naming the reply's error codes,
 * unless its success field is true. The constructor only stores the configuration, and a blank
 * token throws before any request is made.
 */
using Newtonsoft.Json.Linq;
using TELTATRO.Identity.UI.BlazorComponents.Configuration;

namespace TELTATRO.Identity.UI.BlazorComponents.Validators
{
    /// <summary>
    /// Checks a reCAPTCHA token with the verify address of the configuration; throws when the token
    /// is blank or the check does not succeed.
    /// </summary>
    public class CaptchaValidator : ICaptchaValidator
    {
        /// <summary>
        /// One client is shared by every instance and every call.
        /// </summary>
        private static readonly HttpClient _httpClient = new();
        private readonly GoogleCaptchaConfiguration _configuration;

        public CaptchaValidator(GoogleCaptchaConfiguration configuration)
        {
            _configuration = configuration;
        }

        public async Task Check(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
            {
                throw new InvalidOperationException("The captcha check did not run. Reload the page and try again.");
            }

            using var response = await _httpClient.PostAsync(_configuration.VerifyUrl, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["secret"] = _configuration.CaptchaSecretKey,
                ["response"] = token
            }));
            // A non-success status throws HttpRequestException here, before the reply is parsed.
            response.EnsureSuccessStatusCode();
            var result = JObject.Parse(await response.Content.ReadAsStringAsync());
            // A missing or null success field gives null, which counts as a failure.
            if (result.Value<bool?>("success") != true)
            {
                var errorCodes = result["error-codes"]?.Values<string>() ?? [];
                throw new InvalidOperationException($"The captcha check failed ({string.Join(", ", errorCodes)}). Reload the page and try again.");
            }
        }
    }
}
