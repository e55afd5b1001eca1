/*
 * Handles email sending by logging the recipient, subject and full HTML body at information level
 * and returning a completed task, so no mail is delivered.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;

namespace TELTATRO.Identity.UI.BlazorComponents.Services
{
    public class EmailSender : IEmailSender
    {
        private readonly Microsoft.Extensions.Logging.ILogger<EmailSender> _logger;
        
        public EmailSender(Microsoft.Extensions.Logging.ILogger<EmailSender> logger)
        {
            this._logger = logger;
        }
        public Task SendEmailAsync(string email, string subject, string htmlMessage)
        {

            _logger.LogInformation($"Email: {email}, subject: {subject}, message: {htmlMessage}");

            // Task.FromResult(0) gives a task that has already completed.
            return Task.FromResult(0);
        }
    }
}
