/*
 * SMTP connection settings; the port defaults to 587 and SSL is on unless overridden.
 */
namespace TELTATRO.Identity.UI.BlazorComponents.Configuration
{
    public class SmtpConfiguration
    {
        public string Host { get; set; }
        public int Port { get; set; } = 587;
        public string Login { get; set; }
        public string Password { get; set; }
        public bool UseSSL { get; set; } = true;
    }
}
