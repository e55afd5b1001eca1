using System.Net.Mail;

namespace TELTATRO.Identity.UI.BlazorComponents.Validators
{
    /// <summary>
    /// Checks if an email looks valid
    /// </summary>
    public interface IEmailValidator
    {
        /// <summary>
        /// The message explains why an address was rejected.
        /// </summary>
        public (bool isValid, string validationMessage) IsValid(string email);
    }
}
