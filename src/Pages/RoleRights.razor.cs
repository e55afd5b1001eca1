/*
 * Builds a read-only grid of role rights and records in _state which outcome the load reached.
 * OnInitializedAsync checks the page switch and tenant code from the injected options, then calls
 * LoadAsync. LoadAsync reads the roles, reads composite role contents when the provider supports
 * it, and then either sets an empty-state reason or passes a RoleRightsTable to ShowTable.
 * ShowTable reshapes the rows under positional column keys and builds the column spec and cell
 * templates from the same key array. Any exception thrown inside LoadAsync, including those from
 * ShowTable, is logged with the tenant code and sets Failed.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using TELTATRO.CRUD.UI.Components;
using TELTATRO.CRUD.UI.Components.Model;
using TELTATRO.Common.Logging;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.UI.BlazorComponents.Configuration;
using TELTATRO.Identity.UI.BlazorComponents.Helpers;

namespace TELTATRO.Identity.UI.BlazorComponents.Pages
{
    /// <summary>
    /// Read-only grid of every role's sign-in rights. One read builds the
    /// grid; this page never changes a role or a right.
    /// </summary>
    [Authorize(Policy = "IdentityUI.UsersPage")]
    [Route("/identity/roles")]
    public partial class RoleRights : ComponentBase
    {
        /// <summary>
        /// Empty-state reasons stored in _emptyReason; each is passed to ShowEmpty together with
        /// its own display text.
        /// </summary>
        private const string NoRolesEmptyReason = "no-roles-with-rights";
        private const string UnsupportedEmptyReason = "provider-unsupported";

        /// <summary>
        /// Distinguishes the tenant-missing state from the failed state. The
        /// tenant check is a configuration error and must not be classified
        /// as a failed role load -- that would hide the real diagnostic
        /// behind the retry path.
        /// </summary>
        private enum PageState
        {
            Loading,
            TenantMissing,
            Failed,
            Empty,
            Ready
        }

        private bool _enabled;
        /// <summary>
        /// Starts at Loading, so any render that happens while OnInitializedAsync is still awaiting
        /// reports a load in progress.
        /// </summary>
        private PageState _state = PageState.Loading;
        private string _emptyReason = NoRolesEmptyReason;
        private string _emptyText = string.Empty;
        /// <summary>
        /// Stays empty until ShowTable succeeds; each row then maps AreaKey and the positional
        /// column keys to cell values.
        /// </summary>
        private IReadOnlyList<IDictionary<string, object>> _rows = Array.Empty<IDictionary<string, object>>();
        private string _visibleColumns = string.Empty;
        private GridColumnTemplateSpecification[] _cellTemplates = Array.Empty<GridColumnTemplateSpecification>();

        [Inject] private NavigationManager Navigation { get; set; } = default!;
        [Inject] private IErrorLogger ErrorLogger { get; set; } = default!;
        [Inject] private IIdentityRoleQueries RoleQueries { get; set; } = default!;
        [Inject] private IOptions<IdentityUIBlickConfiguration> BlickOptions { get; set; } = default!;

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            // When the switch is off, the page answers not-found, does no reads and leaves _state
            // at Loading.
            _enabled = BlickOptions.Value.ShowRoleRightsPage;
            if (!_enabled)
            {
                Navigation.NotFound();
                return;
            }

            // A configuration problem, not a failed load: keep it out of
            // LoadAsync, whose catch classifies failures as the fixed,
            // provider-free copy.
            if (string.IsNullOrWhiteSpace(BlickOptions.Value.TenantCode))
            {
                _state = PageState.TenantMissing;
                return;
            }

            await LoadAsync();
        }

        private async Task LoadAsync()
        {
            // Reset on every call, so a repeated call replaces an earlier Failed or Empty outcome
            // in _state.
            _state = PageState.Loading;
            try
            {
                var allRoles = await RoleQueries.GetRoles();
                var (picker, isCompositeOnly) = RoleFilter.ForPicker(allRoles, true);
                var roles = picker.ToArray();

                // A missing ID is thrown rather than skipped, so the catch logs it and the page
                // shows Failed instead of a partial result.
                if (isCompositeOnly && roles.Any(r => string.IsNullOrEmpty(r.ID)))
                {
                    throw new InvalidOperationException(
                        "A role with access rights has no ID, so its rights cannot be read.");
                }

                // Tested after the ID check, so when isCompositeOnly is false the IDs are never
                // inspected and the no-roles text is shown.
                if (!isCompositeOnly)
                {
                    ShowEmpty(NoRolesEmptyReason, "No roles with access rights are set up yet.");
                    return;
                }

                // GetCompositeRoleContents exists only on IIdentityCompositeRoleQueries; a
                // provider without it gets the unsupported reason rather than a failure.
                if (RoleQueries is not IIdentityCompositeRoleQueries composite)
                {
                    ShowEmpty(UnsupportedEmptyReason, "This sign-in provider does not report what each role contains.");
                    return;
                }

                // Distinct means each role is requested once, e.g. IDs A, B, A become A, B. The !
                // operator is backed by the ID check above, since isCompositeOnly is true at this
                // point.
                var roleIDs = roles.Select(r => r.ID!).Distinct().ToArray();
                var contents = await composite.GetCompositeRoleContents(roleIDs);
                // A null map, or any requested ID that is absent or maps to null, fails the whole
                // load rather than showing a table with a role left out.
                if (contents == null || roleIDs.Any(id => !contents.TryGetValue(id, out var i) || i == null))
                {
                    throw new InvalidOperationException(
                        "The read of role contents left out a role with access rights.");
                }

                ShowTable(RoleRightsTable.Build(allRoles, contents));
            }
            catch (Exception ex)
            {
                // Only the tenant code is attached as metadata; the exception message is not kept
                // in page state.
                ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(tenantCode: BlickOptions.Value.TenantCode));
                _state = PageState.Failed;
            }
        }

        private void ShowEmpty(string reason, string text)
        {
            _emptyReason = reason;
            _emptyText = text;
            _state = PageState.Empty;
        }

        private void ShowTable(RoleRightsTable table)
        {
            if (table.Columns.Count == 0 || table.Rows.Count == 0)
            {
                // Say so -- never show a blank grid.
                ShowEmpty(NoRolesEmptyReason, "No roles with access rights are set up yet.");
                return;
            }

            // Keys depend only on column position, e.g. three role columns give ColumnKey(0),
            // ColumnKey(1) and ColumnKey(2); ForGrid, the column spec and the templates all reuse
            // this one array so they stay aligned.
            var keys = table.Columns.Select((_, position) => RoleRightsTable.ColumnKey(position)).ToArray();
            _rows = table.Rows.Select(row => ForGrid(row, table.Columns, keys)).ToList();
            var titles = RoleRightsTable.ColumnTitles(table.Columns);
            // Produces a semicolon-separated spec with AreaKey first, then each key followed by
            // its title, e.g. AreaKey;k0(title=T0);k1(title=T1), where titles is indexed by the
            // same position as keys.
            _visibleColumns = string.Join(';', keys
                .Select((key, position) => $"{key}(title={titles[position]})")
                .Prepend(RoleRightsTable.AreaKey));
            // Only the role columns receive CellContent; no template is set here for the area
            // column.
            _cellTemplates = keys.Select(key => new GridColumnTemplateSpecification(key, CellContent)).ToArray();
            _state = PageState.Ready;
        }

        private static IDictionary<string, object> ForGrid(
            IDictionary<string, object> row,
            IReadOnlyList<string> roleNames,
            string[] keys)
        {
            var values = new Dictionary<string, object>
            {
                [RoleRightsTable.AreaKey] = row[RoleRightsTable.AreaKey]
            };

            // roleNames[i] is the role the table's column i stands for; keys
            // are positional so role names never become member names.
            for (var position = 0; position < keys.Length; position++)
            {
                // row must hold a value for every role name; a missing name makes the indexer
                // throw, and LoadAsync's catch turns that into Failed.
                values[keys[position]] = row[roleNames[position]];
            }

            return values;
        }

        private static RenderFragment CellContent((string Name, object Value, System.Dynamic.ExpandoObject Row) cell) =>
            builder =>
            {
                // Null and empty-string values both fall through to the no-access marker; any
                // other value is written as its ToString text.
                var value = cell.Value?.ToString() ?? string.Empty;
                if (value.Length > 0)
                {
                    builder.AddContent(0, value);
                    return;
                }

                // An empty cell is an absent right. A named dash tells a
                // screen reader it means "none", not "blank with no meaning".
                builder.OpenElement(1, "span");
                // Sequence numbers are fixed constants within each branch, so Blazor's render diff
                // can match frames from one render to the next.
                builder.AddAttribute(2, "role", "img");
                builder.AddAttribute(3, "aria-label", "No access");
                builder.AddContent(4, "—");
                builder.CloseElement();
            };
    }
}
