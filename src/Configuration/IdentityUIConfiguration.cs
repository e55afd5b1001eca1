/*
 * Groups the captcha keys, the debug flag and the confirmation email sender used by the identity
 * UI.
 */
using TELTATRO.Identity.UI.BlazorComponents.Commands;

namespace TELTATRO.Identity.UI.BlazorComponents.Configuration
{
    public class IdentityUIConfiguration : IIdentityUIConfiguration
    {
        public string GoogleCaptchaSecretKey { get; set; }
        public string GoogleCaptchaSiteKey { get; set; }
        public IConfirmationEmailSender ConfirmationEmailSender { get; set; }
        public bool DebugMode { get; set; }
    }
}
