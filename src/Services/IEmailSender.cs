using System.Net.Mail;
using System.Threading.Tasks;

namespace TELTATRO.Identity.UI.BlazorComponents.Services
{
    /// <summary>
    /// Sends an email.
    /// </summary>
    public interface IEmailSender
    {
        /// <summary>
        /// Sends one email with a subject and an HTML body to the given address.
        /// </summary>
        public Task SendEmailAsync(string email, string subject, string htmlMessage);
    }
}
