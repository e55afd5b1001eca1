/*
 * Holds the sender display name and address for outgoing email.
 */
namespace TELTATRO.Identity.UI.BlazorComponents.Configuration
{
    public class EmailConfiguration
    {
        public string FromName { get; set; }
        public string FromEmail { get; set; }
    }
}
