using TELTATRO.Common.Tenancy;

namespace TELTATRO.Identity.UI.BlazorComponents.Services;

/// <summary>
/// Builds tenant code rules (e.g. "parentCode:childCode" or "code:*") from tenant and optional parent.
/// </summary>
public static class TenantCodeRuleBuilder
{
    /// <summary>
    /// Builds the tenant code rule from the tenant and optional parent tenant.
    /// </summary>
    /// <param name="tenant">The tenant (required).</param>
    /// <param name="parentTenant">The parent tenant; null or not used for top-level.</param>
    /// <returns>Rule format "parentCode:tenantCode", or "tenantCode:*" if subtenants set, or "tenantCode" if no subtenants.</returns>
    public static string BuildTenantCodeRule(Tenant tenant, Tenant? parentTenant)
    {
        // A parent takes precedence over subtenants, so parent "A" and tenant "B" give "A:B" even
        // when B lists subtenants.
        if (parentTenant is not null)
            return $"{parentTenant.Code}:{tenant.Code}";
        // Null and empty SubtenantCodes both fall through to the bare code.
        if (tenant.SubtenantCodes is { Length: > 0 })
            return $"{tenant.Code}:*";
        return tenant.Code;
    }
}
