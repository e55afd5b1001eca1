// Stand-in for the Syncfusion.Blazor.DropDowns drop-down list (Syncfusion.Blazor is not served
// here): a read-only text input with the chosen item's text and a list of the items to click.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.DropDowns;

/// <summary>
/// Holds only the value and the item; Syncfusion's change arguments also carry the previous item
/// and whether the user made the change.
/// </summary>
public class ChangeEventArgs<TValue, TItem>
{
    public TValue? Value { get; set; }
    public TItem? ItemData { get; set; }
}

/// <summary>Names the item properties that give each item's value and text.</summary>
public class DropDownListFieldSettings : ComponentBase
{
    [CascadingParameter] public IDropDownList? DropDown { get; set; }
    [Parameter] public string? Value { get; set; }
    [Parameter] public string? Text { get; set; }

    protected override void OnParametersSet() => DropDown?.SetFields(Value, Text);
}

public class DropDownListEvents<TValue, TItem> : ComponentBase
{
    [CascadingParameter] public SfDropDownList<TValue, TItem>? DropDown { get; set; }
    [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }

    protected override void OnParametersSet()
    {
        if (DropDown != null) DropDown.ValueChange = ValueChange;
    }
}

public interface IDropDownList
{
    void SetFields(string? valueField, string? textField);
}

public class SfDropDownList<TValue, TItem> : ComponentBase, IDropDownList
{
    private string _valueField = "Value";
    private string _textField = "Text";
    private TItem? _chosen;

    [Parameter] public IEnumerable<TItem>? DataSource { get; set; }
    [Parameter] public string? PopupHeight { get; set; }
    /// <summary>
    /// Ignored by this stub; in Syncfusion it sets the popup's width.
    /// </summary>
    [Parameter] public string? PopupWidth { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    internal EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }

    public void SetFields(string? valueField, string? textField)
    {
        _valueField = valueField ?? _valueField;
        _textField = textField ?? _textField;
    }

    private static object? Read(TItem? item, string property) =>
        item?.GetType().GetProperty(property)?.GetValue(item);

    private async Task Choose(TItem item)
    {
        _chosen = item;
        var value = Read(item, _valueField);
        await ValueChange.InvokeAsync(new ChangeEventArgs<TValue, TItem>
        {
            Value = value is TValue typed ? typed : default,
            ItemData = item
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<SfDropDownList<TValue, TItem>>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(settings =>
        {
            settings.OpenComponent<CascadingValue<IDropDownList>>(4);
            settings.AddComponentParameter(5, "Value", this);
            settings.AddComponentParameter(6, "IsFixed", true);
            settings.AddComponentParameter(7, "ChildContent", ChildContent);
            settings.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(8, "input");
        builder.AddAttribute(9, "type", "text");
        builder.AddAttribute(10, "class", "e-input e-dropdownlist");
        builder.AddAttribute(11, "readonly", true);
        builder.AddAttribute(12, "value", Read(_chosen, _textField)?.ToString() ?? "");
        builder.CloseElement();
        // The list is always rendered under the input, where Syncfusion's drop-down opens it as a
        // popup only when the input is clicked.
        builder.OpenElement(13, "ul");
        builder.AddAttribute(14, "class", "e-list-parent");
        builder.AddAttribute(15, "style", PopupHeight == null ? null : $"max-height:{PopupHeight};overflow:auto");
        foreach (var item in DataSource ?? [])
        {
            builder.OpenElement(16, "li");
            builder.AddAttribute(17, "class", "e-list-item");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Choose(item)));
            builder.AddContent(19, Read(item, _textField)?.ToString());
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
