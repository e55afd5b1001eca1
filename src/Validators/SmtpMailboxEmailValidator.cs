using DnsClient;

namespace TELTATRO.Identity.UI.BlazorComponents.Validators
{
    /// <summary>
    /// Checks the form of an address, then that its domain has a mail server (an MX record) through
    /// the machine's DNS resolver.
    /// </summary>
    public class SmtpMailboxEmailValidator : ISmtpMailboxEmailValidator
    {
        public (bool isValid, string validationMessage) IsValid(string? email)
        {
            var format = new BasicEmailValidator().IsValid(email);
            if (!format.isValid)
            {
                return format;
            }

            var domain = email!.Trim().Split('@')[1];
            try
            {
                var answer = new LookupClient().Query(domain, QueryType.MX);
                if (!answer.HasError && answer.Answers.MxRecords().Any())
                {
                    return (true, string.Empty);
                }
                return (false, $"{domain} has no mail server.");
            }
            catch (Exception ex)
            {
                return (false, $"The mail server of {domain} could not be looked up: {ex.Message}");
            }
        }
    }
}
