/*
 * Sends a confirmation email to a newly signed-up user from a given sender.
 */
using System.Threading.Tasks;
namespace TELTATRO.Identity.UI.BlazorComponents.Commands
{
    public interface IConfirmationEmailSender
    {
        public Task Send(Models.SignUpModel newUser, string userID, string fromName, string fromAddress);
    }
}
