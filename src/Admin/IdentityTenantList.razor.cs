using TELTATRO.Common.Logging;
using TELTATRO.Common.Tenancy;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Tenancy.UI.Components;
using Microsoft.AspNetCore.Components;

namespace TELTATRO.Identity.UI.BlazorComponents.Admin;

/// <summary>
/// Shows the organizations through the tenant list and keeps the identity side in step when one is
/// created or deactivated.
/// Wraps TenantList so identity tenants follow catalog tenants: new tenants are registered and
/// seeded with the parent's users, and deactivated tenants are unregistered.
/// </summary>
public partial class IdentityTenantList
{
    private string _errorMessage;

    [Inject] private IErrorLogger ErrorLogger { get; set; }
    [Inject] private IIdentityTenantCommands IdentityTenantCommands { get; set; }
    [Inject] private IIdentityUserCommands IdentityUserCommands { get; set; }
    [Inject] private IIdentityUserQueries IdentityUserQueries { get; set; }
    [Inject] private ITenantCatalog TenantCatalog { get; set; }

    [Parameter] public EventCallback<TenantCreatedArgs> TenantCreated { get; set; }
    [Parameter] public EventCallback<TenantDeactivatedArgs> TenantDeactivated { get; set; }

    [Parameter] public bool TurnOffEventStoresConfiguration { get; set; }

    [Parameter] public string DefaultDataStoreType { get; set; }

    /// <summary>
    /// Registers the new organization with identity, together with its parent if it has one, copies the
    /// parent's users to it and passes the event on. A failure is shown and logged.
    /// Registration comes first, then the user copy, then the host callback. A failure at any
    /// step skips the later steps and the callback, and is shown and logged.
    /// </summary>
    private async Task OnTenantCreated(TenantCreatedArgs args)
    {
        try
        {
            // A top-level organization has no parent and is registered with a null parent code.
            // A null parent code registers the tenant without a parent.
            var parentTenant = await TenantCatalog.GetParentTenant(args.Tenant.Code);
            await IdentityTenantCommands.RegisterTenant(args.Tenant.Code, parentTenant?.Code);
            // Runs only after registration succeeds. A throw in either step skips the copy and the
            // TenantCreated event.
            await CopyParentTenantUsersToTenant(args.Tenant.Code);

            if (TenantCreated.HasDelegate)
            {
                await TenantCreated.InvokeAsync(args);
            }
        }
        catch (Exception ex)
        {
            // The null-conditional keeps logging working even when the failure came from a missing
            // Tenant.
            // Tenant is null-checked here because the failure may come from a missing tenant
            // on args.
            DisplayAndLogError(ex, args.Tenant?.Code, nameof(OnTenantCreated));
        }
    }

    /// <summary>
    /// Shows only the exception message in the error block. The full exception is logged with
    /// the tenant code and calling method name.
    /// </summary>
    private void DisplayAndLogError(Exception ex, string tenantCode, string methodName)
    {
        _errorMessage = ex.Message;
        StateHasChanged();
        ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(tenantCode, "", new[] { methodName }));
    }

    /// <summary>
    /// Reads the parent again instead of reusing the one from OnTenantCreated. Nothing is
    /// copied when there is no parent.
    /// </summary>
    private async Task CopyParentTenantUsersToTenant(string tenantCode)
    {
        // Without a parent, no users are copied.
        var parentTenant = await TenantCatalog.GetParentTenant(tenantCode);
        if (parentTenant != null)
        {
            var users = await IdentityUserQueries.GetUserListForTenant(parentTenant.Code);
            // Users are added one at a time. A failure midway leaves the earlier users added and
            // the rest not, and the error is shown by the caller.
            // Users are added one at a time. A failure stops the loop, leaving earlier users
            // added, and the tenant stays registered.
            foreach (var user in users)
            {
                await IdentityUserCommands.AddUserToTenant(user.ID, tenantCode);
            }
        }
    }

    /// <summary>
    /// Unregisters the deactivated organization from identity and passes the event on. A failure is shown
    /// and logged.
    /// </summary>
    private async Task OnTenantDeactivated(TenantDeactivatedArgs args)
    {
        try
        {
            // The event is passed on only after unregistering succeeds.
            // The host's TenantDeactivated callback runs only after unregistering succeeds.
            await IdentityTenantCommands.UnregisterTenant(args.TenantCode);

            if (TenantDeactivated.HasDelegate)
            {
                await TenantDeactivated.InvokeAsync(args);
            }
        }
        catch (Exception ex)
        {
            DisplayAndLogError(ex, args.TenantCode, nameof(OnTenantDeactivated));
        }
    }
}
