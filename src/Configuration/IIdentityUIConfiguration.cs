using TELTATRO.Identity.UI.BlazorComponents.Commands;

namespace TELTATRO.Identity.UI.BlazorComponents.Configuration
{
    public interface IIdentityUIConfiguration
    {
        /// <summary>
        /// The secret key stays on the server; the site key goes to the captcha widget.
        /// </summary>
        public string GoogleCaptchaSecretKey { get; set; }
        public string GoogleCaptchaSiteKey { get; set; }
        /// <summary>
        /// May be null when no confirmation sender is set.
        /// </summary>
        public IConfirmationEmailSender? ConfirmationEmailSender { get; set; }
        /// <summary>
        /// In debug mode, more detailed errors are shown (safe in test/Staging, not in Prod)
        /// </summary>
        public bool DebugMode { get; set; }
    }
}
