namespace TELTATRO.Identity.UI.BlazorComponents.Configuration
{
    /// <summary>
    /// Configuration block for the identity-ui Blick, bound from the
    /// <c>IdentityUIBlick</c> section.
    /// </summary>
    public sealed class IdentityUIBlickConfiguration
    {
        /// <summary>
        /// Name of the configuration section this class is bound from.
        /// </summary>
        public const string SectionName = "IdentityUIBlick";

        public string TenantCode { get; set; } = string.Empty;

        /// <summary>
        /// A flag read by consumers to turn email validity checks on or off. It defaults to false.
        /// </summary>
        public bool ShouldCheckEmailValidity { get; set; }

        /// <summary>
        /// Captcha keys and email sender fields default to empty rather than null when absent from
        /// configuration.
        /// </summary>
        public string GoogleCaptchaSiteKey { get; set; } = string.Empty;
        public string GoogleCaptchaSecretKey { get; set; } = string.Empty;
        public string EmailFromName { get; set; } = string.Empty;
        public string EmailFromEmail { get; set; } = string.Empty;
        public string SyncfusionLicenseKey { get; set; } = string.Empty;

        public bool DebugMode { get; set; }

        /// <summary>
        /// Turns on the read-only role rights page; while false the page answers not found.
        /// </summary>
        public bool ShowRoleRightsPage { get; set; }
    }
}
