namespace TELTATRO.Identity.UI.BlazorComponents.Configuration
{
    /// <summary>
    /// Keys of the Google reCAPTCHA site, and the address that checks a token against them.
    /// </summary>
    public class GoogleCaptchaConfiguration
    {
        public string CaptchaSecretKey { get; set; } = string.Empty;
        public string CaptchaSitekey { get; set; } = string.Empty;
        public string VerifyUrl { get; set; } = "https://www.google.com/recaptcha/api/siteverify";
    }
}
