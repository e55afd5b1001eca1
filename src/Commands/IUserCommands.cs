using System.Threading.Tasks;
namespace TELTATRO.Identity.UI.BlazorComponents.Commands
{
    /// <summary>
    /// Performs auth flows, e.g. signup, confirmation, forgotten password reset
    /// </summary>
    public interface IUserCommands
    {
        /// <summary>
        /// Signs up to tenant 
        /// </summary>
        /// <param name="command">Sign up info</param>
        public Task<(bool success, string feedback)> SignUpAsync(Models.SignUpCommand command);
    }
}
