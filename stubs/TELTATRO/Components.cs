// Stand-ins for the maker's TELTATRO.UI.Components, TELTATRO.Tenancy.UI.Components and
// TELTATRO.CRUD.UI.Components packages (not served here): an error block, a tenant list over the
// in-memory catalog and an in-memory grid rendered as a table.
using System.Dynamic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TELTATRO.Common.Tenancy;
using TELTATRO.CRUD.UI.Components.Model;

namespace TELTATRO.UI.Components.Basic
{
    public class ErrorMessageBlock : ComponentBase
    {
        [Parameter] public string? ErrorMessage { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (string.IsNullOrEmpty(ErrorMessage)) return;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "alert alert-danger error-message-block");
            builder.AddAttribute(2, "role", "alert");
            builder.AddContent(3, ErrorMessage);
            builder.CloseElement();
        }
    }
}

namespace TELTATRO.Tenancy.UI.Components
{
    public class TenantCreatedArgs(Tenant tenant)
    {
        public Tenant Tenant { get; } = tenant;
    }

    public class TenantDeactivatedArgs(string tenantCode)
    {
        public string TenantCode { get; } = tenantCode;
    }

    /// <summary>Lists the catalog's tenants, creates one (code, optional parent) and deactivates one.</summary>
    public class TenantList : ComponentBase
    {
        private string _newCode = "";
        private string _parentCode = "";
        private string? _error;

        [Inject] private InMemoryTenantCatalog Catalog { get; set; } = default!;
        [Parameter] public bool TurnOffEventStoresConfiguration { get; set; }
        [Parameter] public string? DefaultDataStoreType { get; set; }
        [Parameter] public EventCallback<TenantCreatedArgs> TenantCreated { get; set; }
        [Parameter] public EventCallback<TenantDeactivatedArgs> TenantDeactivated { get; set; }

        private async Task Create()
        {
            Tenant tenant;
            try
            {
                tenant = Catalog.Add(_newCode.Trim(), string.IsNullOrWhiteSpace(_parentCode) ? null : _parentCode.Trim());
            }
            catch (InvalidOperationException ex)
            {
                _error = ex.Message;
                return;
            }
            _error = null;
            _newCode = "";
            await TenantCreated.InvokeAsync(new TenantCreatedArgs(tenant));
        }

        private async Task Deactivate(string code)
        {
            Catalog.Remove(code);
            await TenantDeactivated.InvokeAsync(new TenantDeactivatedArgs(code));
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "table tenant-list");
            foreach (var tenant in Catalog.Tenants)
            {
                builder.OpenElement(2, "tr");
                builder.AddAttribute(3, "data-tenant", tenant.Code);
                builder.OpenElement(4, "td");
                builder.AddContent(5, tenant.Code);
                builder.CloseElement();
                builder.OpenElement(6, "td");
                builder.OpenElement(7, "button");
                builder.AddAttribute(8, "type", "button");
                builder.AddAttribute(9, "class", "btn btn-sm btn-outline-danger deactivate");
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Deactivate(tenant.Code)));
                builder.AddContent(11, "Deactivate");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "id", "new-tenant-code");
            builder.AddAttribute(14, "placeholder", "Code");
            builder.AddAttribute(15, "value", _newCode);
            builder.AddAttribute(16, "onchange", EventCallback.Factory.CreateBinder(this, v => _newCode = v, _newCode));
            builder.CloseElement();
            builder.OpenElement(17, "input");
            builder.AddAttribute(18, "id", "new-tenant-parent");
            builder.AddAttribute(19, "placeholder", "Parent code (optional)");
            builder.AddAttribute(20, "value", _parentCode);
            builder.AddAttribute(21, "onchange", EventCallback.Factory.CreateBinder(this, v => _parentCode = v, _parentCode));
            builder.CloseElement();
            builder.OpenElement(22, "button");
            builder.AddAttribute(23, "id", "create-tenant");
            builder.AddAttribute(24, "type", "button");
            builder.AddAttribute(25, "class", "btn btn-primary");
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Create));
            builder.AddContent(27, "Create");
            builder.CloseElement();
            builder.OpenElement(28, "span");
            builder.AddAttribute(29, "class", "tenant-list-error");
            builder.AddContent(30, _error);
            builder.CloseElement();
        }
    }
}

namespace TELTATRO.CRUD.UI.Components.Model
{
    /// <summary>How the cells of one column are rendered.</summary>
    public class GridColumnTemplateSpecification(string column, Func<(string Name, object Value, ExpandoObject Row), RenderFragment> template)
    {
        public string Column { get; } = column;
        public Func<(string Name, object Value, ExpandoObject Row), RenderFragment> Template { get; } = template;
    }
}

namespace TELTATRO.CRUD.UI.Components
{
    /// <summary>
    /// Rows held in memory, shown as a table. VisibleColumns is "key;key(title=Heading);…"; a key
    /// without a title is its own heading.
    /// </summary>
    public class DataGridInMemory : ComponentBase
    {
        [Parameter] public string? GridId { get; set; }
        [Parameter] public IEnumerable<IDictionary<string, object>>? Rows { get; set; }
        [Parameter] public string? VisibleColumns { get; set; }
        [Parameter] public IEnumerable<GridColumnTemplateSpecification>? GridColumnTemplateSpecifications { get; set; }
        [Parameter] public bool EnableToolBar { get; set; }
        [Parameter] public bool AllowPaging { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public bool AutoWrapContentText { get; set; }

        private (string Key, string Title)[] Columns() =>
            (VisibleColumns ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(c =>
                {
                    var open = c.IndexOf("(title=", StringComparison.Ordinal);
                    return open < 0 ? (c, c) : (c[..open], c[(open + 7)..].TrimEnd(')'));
                })
                .ToArray();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var columns = Columns();
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "id", GridId);
            builder.AddAttribute(2, "class", "table e-grid");
            builder.OpenElement(3, "thead");
            builder.OpenElement(4, "tr");
            foreach (var column in columns)
            {
                builder.OpenElement(5, "th");
                builder.AddContent(6, column.Title);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(7, "tbody");
            foreach (var row in Rows ?? [])
            {
                var expando = new ExpandoObject();
                foreach (var value in row) ((IDictionary<string, object?>)expando)[value.Key] = value.Value;
                builder.OpenElement(8, "tr");
                foreach (var column in columns)
                {
                    row.TryGetValue(column.Key, out var value);
                    var template = GridColumnTemplateSpecifications?.FirstOrDefault(t => t.Column == column.Key);
                    builder.OpenElement(9, "td");
                    if (template != null) builder.AddContent(10, template.Template((column.Key, value!, expando)));
                    else builder.AddContent(11, value?.ToString());
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
