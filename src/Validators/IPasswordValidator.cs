using Microsoft.Extensions.Configuration;


namespace TELTATRO.Identity.UI.BlazorComponents.Validators
{
    /// <summary>
    /// Validates a password according to some rule
    /// </summary>
    public interface IPasswordValidator
    {
        /// <summary>
        /// Checks if password is valid
        /// </summary>
        /// <param name="password">Password to check</param>
        /// <returns>True if valid, false if not; and the messages describing problems</returns>
        public (bool valid, string[] messages) IsValid(string password);
    }
}
