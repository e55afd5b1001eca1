using System;
using System.Threading.Tasks;

namespace TELTATRO.Identity.UI.BlazorComponents.Commands
{
    /// <summary>
    /// Default implementation of <see cref="IUserCommands"/>.
    /// Provides the concrete user-sign-up behaviour for the UI layer by coordinating
    /// user creation with the underlying identity administration APIs.
    /// </summary>
    /// <remarks>
    /// All dependencies are guard-checked for null at construction time.
    /// </remarks>
    public class UserCommands : IUserCommands
    {
        private readonly Identity.Client.Admin.IIdentityUserCommands _identityUserCommands;
        private readonly Common.Logging.IErrorLogger _errorLogger;

        /// <summary>
        /// Initializes the concrete user commands used to support the Admin API.
        /// </summary>
        /// <param name="identityUserCommands">Identity user command provider.</param>
        /// <param name="errorLogger">Error logger.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="identityUserCommands"/> or <paramref name="errorLogger"/> is <c>null</c>.
        /// </exception>
        public UserCommands(Identity.Client.Admin.IIdentityUserCommands identityUserCommands, Common.Logging.IErrorLogger errorLogger)
        {
            _identityUserCommands = identityUserCommands ?? throw new ArgumentNullException(nameof(identityUserCommands));
            _errorLogger = errorLogger ?? throw new ArgumentNullException(nameof(errorLogger));
        }

        /// <summary>
        /// Creates a new user, sets the password, assigns the requested roles and attaches the user to the tenant.
        /// </summary>
        public async Task<(bool Success, string ErrorMessage)> SignUpAsync(Models.SignUpCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            try
            {
                var record = new Identity.Client.Admin.Model.UserRecord
                {
                    UserName = command.Username,
                    Email = command.Email,
                    PhoneNumber = command.PhoneNumber,
                    FirstName = command.FirstName,
                    LastName = command.LastName,
                    Enabled = true
                };

                var (created, createdUser) = await _identityUserCommands.AddUser(record);
                if (!created || createdUser == null)
                {
                    return (false, "Could not create the user account.");
                }

                var createdUserID = createdUser.ID!;

                var passwordErrors = await _identityUserCommands.ChangePassword(createdUserID, command.Password);
                if (passwordErrors.Count > 0)
                {
                    await _identityUserCommands.DeleteUser(createdUserID);
                    return (false, string.Join("; ", passwordErrors));
                }

                if (command.Roles != null)
                {
                    foreach (var role in command.Roles)
                    {
                        var roleAssigned = await _identityUserCommands.AddUserRole(createdUserID, role);
                        if (!roleAssigned.Item1)
                        {
                            return (false, roleAssigned.Item2);
                        }
                    }
                }

                var tenantAttached = await _identityUserCommands.AddUserToTenant(createdUserID, command.TenantCode);
                if (!tenantAttached.Item1)
                {
                    return (false, tenantAttached.Item2);
                }

                return (true, createdUserID);
            }
            catch (Exception ex)
            {
                _errorLogger.AddToErrorLog(ex, Common.Logging.LogMetaData.None);
                throw new Exception($"Could not create the user: {command.FirstName}.  {Environment.NewLine}{Environment.NewLine}Error: {ex.Message}", ex);
            }
        }
    }
}
