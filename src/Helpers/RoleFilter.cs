using TELTATRO.Identity.Client.Admin.Model;

namespace TELTATRO.Identity.UI.BlazorComponents.Helpers
{
    public static class RoleFilter
    {
        /// <summary>
        /// With compositeOnly and at least one composite role, only the composite roles, in their
        /// given order, and true; otherwise every role given (none for null) and false.
        /// </summary>
        public static (IEnumerable<IdentityRole> Roles, bool IsCompositeOnly) ForPicker(IEnumerable<IdentityRole>? roles, bool compositeOnly)
        {
            var all = roles?.ToArray() ?? [];
            var composite = all.Where(r => r.Composite).ToArray();
            return compositeOnly && composite.Length > 0 ? (composite, true) : (all, false);
        }

        /// <summary>
        /// Excludes roles whose names appear in the given list, ignoring case.
        /// </summary>
        /// <param name="roles"></param>
        /// <param name="excludeRolesCSV">comma seperated</param>
        /// <returns></returns>
        public static IEnumerable<IdentityRole> Exclude(IEnumerable<IdentityRole>? roles , string? excludeRolesCSV )
        {
            if (roles == null)
                return Enumerable.Empty<IdentityRole>();

            if (string.IsNullOrWhiteSpace(excludeRolesCSV)) 
                return roles;

            var excludedNames = excludeRolesCSV
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

            // Covers input such as " , ," that is not blank but yields no names after trimming.
            if (excludedNames.Length == 0)
                return roles;

            // Lazy: filtering runs on enumeration, and "admin" also excludes "Admin".
            return roles.Where(r => !excludedNames.Contains(r.Name, StringComparer.OrdinalIgnoreCase));
        }
    }
}
