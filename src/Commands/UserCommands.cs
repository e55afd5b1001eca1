using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Models;
using TELTATRO.Data.Core;
using TELTATRO.UI.Components;
using TELTATRO.UI.Core;
using Syncfusion.Blazor.Grids;
using Microsoft.AspNetCore.Components;
using TELTATRO.UI.Components.Models;
using Newtonsoft.Json;
using System.Linq.Expressions;
using TELTATRO.Tenancy.UI.Components;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.DropDowns;
namespace TELTATRO.Identity.UI.BlazorComponents.Commands;

public class UserCommands : IUserCommands
{
    private readonly IIdentityUserCommands _identityUserCommands;
    private readonly Common.Logging.IErrorLogger _errorLogger;
    public UserCommands(IIdentityUserCommands identityUserCommands, Common.Logging.IErrorLogger errorLogger)
    {
        _identityUserCommands = identityUserCommands ?? throw new ArgumentNullException(nameof(identityUserCommands));
        _errorLogger = errorLogger ?? throw new ArgumentNullException(nameof(errorLogger));
    }


    public async Task<(bool Success, string ErrorMessage)> SignUpAsync(SignUpCommand command)
    {
        if (command == null)
        {
            throw new ArgumentNullException(nameof(command));
        }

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

            if (!createUserResult.Success || createUserResult.NewUser == null)
            {
                return (false, "Could not create the user account.");
            }

            var createdUserID = createUserResult.NewUser.ID;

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
                    var addRoleResult = await _identityUserCommands.AddUserRole(createdUserID, role);
                    if (!addRoleResult.Success)
                    {
                        return (false, addRoleResult.Error);
                    }
                }
            }

            var addTenantResult = await _identityUserCommands.AddUserToTenant(createdUserID, command.TenantCode);
            if (!addTenantResult.Success)
            {
                return (false, addTenantResult.Error);
            }

            return (true, createdUserID);
        }
        catch (Exception ex)
        {
            _errorLogger.AddToErrorLog(ex);
            throw new Exception($"Could not create the user: {command.FirstName}.  {Environment.NewLine}{Environment.NewLine}Error: {ex.Message}", ex);
        }
    }
}
