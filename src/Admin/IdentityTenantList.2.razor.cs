using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TELTATRO.Common.Logging;
using TELTATRO.Common.Tenancy;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Tenancy.UI.Components;
using TELTATRO.UI.Components.Basic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TELTATRO.Identity.UI.BlazorComponents.Admin
{
    /// <summary>
    /// Wraps TenantList so identity tenants follow catalog tenants: new tenants are registered and
    /// seeded with the parent's users, and deactivated tenants are unregistered.
    /// </summary>
    public class IdentityTenantList : ComponentBase
    {
        [Parameter]
        public EventCallback<TenantCreatedArgs> TenantCreated { get; set; }

        [Parameter]
        public EventCallback<TenantDeactivatedArgs> TenantDeactivated { get; set; }

        #region Injection

        [Inject]
        private IErrorLogger ErrorLogger { get; set; } = default!;

        [Inject]
        private IIdentityTenantCommands IdentityTenantCommands { get; set; } = default!;

        [Inject]
        private IIdentityUserCommands IdentityUserCommands { get; set; } = default!;

        [Inject]
        private IIdentityUserQueries IdentityUserQueries { get; set; } = default!;

        [Inject]
        private ITenantCatalog TenantCatalog { get; set; } = default!;

        #endregion

        [Parameter]
        public bool TurnOffEventStoresConfiguration { get; set; }

        [Parameter]
        public string? DefaultDataStoreType { get; set; }

        #region Variables

        string? _errorMessage;

        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ErrorMessageBlock>(0);
            builder.AddComponentParameter(1, "ErrorMessage", _errorMessage);
            builder.CloseComponent();

            builder.OpenComponent<TenantList>(3);
            builder.AddComponentParameter(4, "TurnOffEventStoresConfiguration", TurnOffEventStoresConfiguration);
            builder.AddComponentParameter(5, "DefaultDataStoreType", DefaultDataStoreType);
            builder.AddComponentParameter(6, "TenantCreated", EventCallback.Factory.Create<TenantCreatedArgs>(this, OnTenantCreated));
            builder.AddComponentParameter(7, "TenantDeactivated", EventCallback.Factory.Create<TenantDeactivatedArgs>(this, OnTenantDeactivated));
            builder.CloseComponent();
        }

        /// <summary>
        /// Registration comes first, then the user copy, then the host callback. A failure at any
        /// step skips the later steps and the callback, and is shown and logged.
        /// </summary>
        private async Task OnTenantCreated(TenantCreatedArgs args)
        {
            try
            {
                Tenant? parentTenant = await TenantCatalog.GetParentTenant(args.Tenant.Code);
                // A null parent code registers the tenant without a parent.
                await IdentityTenantCommands.RegisterTenant(args.Tenant.Code, parentTenant?.Code);
                await CopyParentTenantUsersToTenant(args.Tenant.Code);

                if (TenantCreated.HasDelegate)
                {
                    await TenantCreated.InvokeAsync(args);
                }
            }
            catch (Exception ex)
            {
                // Tenant is null-checked here because the failure may come from a missing tenant
                // on args.
                DisplayAndLogError(ex, args.Tenant?.Code, nameof(OnTenantCreated));
            }
        }

        /// <summary>
        /// Shows only the exception message in the error block. The full exception is logged with
        /// the tenant code and calling method name.
        /// </summary>
        private void DisplayAndLogError(Exception ex, string? tenantCode, string methodName)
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
            Tenant? parentTenant = await TenantCatalog.GetParentTenant(tenantCode);

            if (parentTenant != null)
            {
                List<Client.Admin.Model.UserRecord> userData = await IdentityUserQueries.GetUserListForTenant(parentTenant.Code);

                // Users are added one at a time. A failure stops the loop, leaving earlier users
                // added, and the tenant stays registered.
                foreach (Client.Admin.Model.UserRecord user in userData)
                {
                    await IdentityUserCommands.AddUserToTenant(user.ID, tenantCode);
                }
            }
        }

        private async Task OnTenantDeactivated(TenantDeactivatedArgs args)
        {
            try
            {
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
}
