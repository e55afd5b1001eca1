using System.Net.Mail;

namespace TELTATRO.Identity.UI.BlazorComponents.Validators
{
    /// <summary>
    /// Checks the form of an email address only; nothing goes over the network.
    /// </summary>
    public class BasicEmailValidator : IEmailValidator
    {
        public (bool isValid, string validationMessage) IsValid(string? email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return (false, "Enter an email address.");
            }

            var trimmed = email.Trim();
            // The parsed address must be the whole input, so a display name or anything around the
            // address is refused, and the domain must hold a dot.
            if (MailAddress.TryCreate(trimmed, out var address) && address.Address == trimmed && address.Host.Contains('.'))
            {
                return (true, string.Empty);
            }

            return (false, $"{trimmed} is not a valid email address.");
        }
    }
}
