using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Models;
using TELTATRO.Data.Core;
using TELTATRO.UI.Components;
using TELTATRO.UI.Core;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using System.Linq.Expressions;
using TELTATRO.Tenancy.UI.Components;
using Syncfusion.Blazor.DropDowns;
namespace TELTATRO.Identity.UI.BlazorComponents.Commands;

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
    private readonly IIdentityUserCommands _identityUserCommands;
    private readonly Common.Logging.IErrorLogger _errorLogger;

    /// <summary>
    /// Initializes the concrete user commands used to support the Admin API.
    /// </summary>
    /// <param name="identityUserCommands">Identity user command provider.</param>
    /// <param name="errorLogger">Error logger.</param>
    /// <exception cref="ArgumentNullException">
    /// Thrown when <paramref name="identityUserCommands"/> or <paramref name="errorLogger"/> is <c>null</c>.
    /// </exception>
    public UserCommands(IIdentityUserCommands identityUserCommands, Common.Logging.IErrorLogger errorLogger)
    {
        _identityUserCommands = identityUserCommands ?? throw new ArgumentNullException(nameof(identityUserCommands));
        _errorLogger = errorLogger ?? throw new ArgumentNullException(nameof(errorLogger));
    }

    /// <summary>
    /// Creates a new user, sets the password, assigns the requested roles and attaches the user to the tenant.
    /// </summary>
    public async Task<(bool success, string feedback)> SignUpAsync(SignUpCommand command)
    {
        if (command == null)
        {
            throw new ArgumentNullException(nameof(command));
        }

        // Declared outside the try so the catch block can delete a user created before the
        // exception; null means nothing has been created yet.
        string? createdUserID = null;
        try
        {
            var createUserResult = await _identityUserCommands.AddUser(new UserRecord()
            {
                UserName = command.Username,
                Email = command.Email,
                PhoneNumber = command.PhoneNumber,
                FirstName = command.FirstName,
                LastName = command.LastName,
                Enabled = true,
            });

            // A success without a user record counts as failure, because the later steps need its
            // ID.
            if (!createUserResult.Success || createUserResult.NewUser == null)
            {
                return (false, "Could not create the user account.");
            }

            createdUserID = createUserResult.NewUser.ID;

            var passwordErrors = await _identityUserCommands.ChangePassword(createdUserID, command.Password);
            if (passwordErrors.Count > 0)
            {
                // Each failed step after creation deletes the new user, so a failed sign-up does
                // not leave a partial account behind.
                await _identityUserCommands.DeleteUser(createdUserID);
                return (false, string.Join("; ", passwordErrors));
            }

            // A null role list is allowed and simply skips role assignment.
            if (command.Roles != null)
            {
                // Roles are added one at a time, and the first failure stops the loop and removes
                // the user.
                foreach (var role in command.Roles)
                {
                    var addRoleResult = await _identityUserCommands.AddUserRole(createdUserID, role);
                    if (!addRoleResult.Success)
                    {
                        await _identityUserCommands.DeleteUser(createdUserID);
                        return (false, addRoleResult.Error);
                    }
                }
            }

            var addTenantResult = await _identityUserCommands.AddUserToTenant(createdUserID, command.TenantCode);
            if (!addTenantResult.Success)
            {
                await _identityUserCommands.DeleteUser(createdUserID);
                return (false, addTenantResult.Error);
            }

            // On success the feedback slot carries the new user's ID rather than a message.
            return (true, createdUserID);
        }
        catch (Exception ex)
        {
            _errorLogger.AddToErrorLog(ex);
            if (createdUserID != null) await _identityUserCommands.DeleteUser(createdUserID);
            // The original exception is kept as the inner exception after it has been logged.
            throw new Exception($"Could not create the user: {command.FirstName}.  {Environment.NewLine}{Environment.NewLine}Error: {ex.Message}", ex);
        }
    }
}
