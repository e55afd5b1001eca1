namespace TELTATRO.Identity.UI.BlazorComponents.Validators
{
    /// <summary>
    /// Validates an email address has a valid DNS/SMTP server (but not the mailbox actually exists).
    /// </summary>
    public interface ISmtpMailboxEmailValidator
    {
        /// <summary>
        /// Needs DNS and SMTP lookups over the network, unlike IEmailValidator.
        /// </summary>
        public (bool isValid, string validationMessage) IsValid(string email);
    }
}
