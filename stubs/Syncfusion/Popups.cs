// Stand-in for the Syncfusion.Blazor.Popups dialog (Syncfusion.Blazor is not served here): a plain
// HTML dialog with the parameters, templates, buttons and events that the library uses.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Popups;

public enum DialogEffect { None, Fade, Zoom, ZoomIn }

/// <summary>
/// Empty in this stub; Syncfusion's version carries a Cancel flag that a handler sets to keep the
/// dialog open.
/// </summary>
public class BeforeCloseEventArgs { }

public class OverlayModalClickEventArgs { }

public class SfDialog : ComponentBase
{
    private bool _visible;
    private bool _lastGivenVisible;

    [Parameter] public string? ID { get; set; }
    [Parameter] public string? Width { get; set; }
    [Parameter] public bool IsModal { get; set; }
    /// <summary>
    /// Ignored by this stub, which renders the dialog in place; Syncfusion's dialog is shown inside
    /// the element that Target names.
    /// </summary>
    [Parameter] public string? Target { get; set; }
    [Parameter] public bool ShowCloseIcon { get; set; }
    [Parameter] public string? Header { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public EventCallback<bool> VisibleChanged { get; set; }

    /// <summary>
    /// Whether the dialog shows. A given value acts only when it differs from the last one given,
    /// so a parent's re-render does not undo ShowAsync or HideAsync.
    /// </summary>
    [Parameter]
    public bool Visible
    {
        get => _visible;
        set
        {
            if (value == _lastGivenVisible) return;
            _lastGivenVisible = value;
            _visible = value;
        }
    }

    internal EventCallback<BeforeCloseEventArgs> OnClose { get; set; }
    internal EventCallback<OverlayModalClickEventArgs> OnOverlayModalClick { get; set; }

    public async Task ShowAsync()
    {
        _visible = true;
        await InvokeAsync(StateHasChanged);
    }

    public async Task HideAsync()
    {
        _visible = false;
        await InvokeAsync(StateHasChanged);
        await VisibleChanged.InvokeAsync(false);
    }

    private async Task CloseIconClicked()
    {
        // The dialog hides after OnClose whatever the handler did, so closing cannot be cancelled
        // here as it can in Syncfusion.
        await OnClose.InvokeAsync(new BeforeCloseEventArgs());
        await HideAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!_visible) return;
        if (IsModal)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-dlg-overlay");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                () => OnOverlayModalClick.InvokeAsync(new OverlayModalClickEventArgs())));
            builder.CloseElement();
        }
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "id", ID);
        builder.AddAttribute(5, "class", "e-dialog");
        builder.AddAttribute(6, "role", "dialog");
        builder.AddAttribute(7, "style", Width == null ? null : $"width:{Width}");
        if (Header != null || ShowCloseIcon)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "e-dlg-header");
            builder.AddContent(10, Header);
            if (ShowCloseIcon)
            {
                builder.OpenElement(11, "button");
                builder.AddAttribute(12, "type", "button");
                builder.AddAttribute(13, "class", "e-dlg-closeicon-btn");
                builder.AddAttribute(14, "aria-label", "Close");
                builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseIconClicked));
                builder.AddContent(16, "×");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.OpenComponent<CascadingValue<SfDialog>>(17);
        builder.AddComponentParameter(18, "Value", this);
        builder.AddComponentParameter(19, "IsFixed", true);
        builder.AddComponentParameter(20, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }
}

/// <summary>Renders the header, content and footer in place inside the dialog.</summary>
public class DialogTemplates : ComponentBase
{
    [Parameter] public RenderFragment? Header { get; set; }
    [Parameter] public RenderFragment? Content { get; set; }
    [Parameter] public RenderFragment? FooterTemplate { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Header != null)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-dlg-header");
            builder.AddContent(2, Header);
            builder.CloseElement();
        }
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "e-dlg-content");
        builder.AddContent(5, Content);
        builder.CloseElement();
        if (FooterTemplate != null)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "e-footer-content");
            builder.AddContent(8, FooterTemplate);
            builder.CloseElement();
        }
    }
}

public class DialogButtons : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-footer-content");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}

public class DialogButton : ComponentBase
{
    [Parameter] public string? Content { get; set; }
    [Parameter] public bool IsPrimary { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", $"e-btn {(IsPrimary ? "e-primary " : "")}{CssClass}".Trim());
        builder.AddAttribute(3, "onclick", OnClick);
        builder.AddContent(4, Content);
        builder.CloseElement();
    }
}

/// <summary>Hands its callbacks to the dialog around it; renders nothing.</summary>
public class DialogEvents : ComponentBase
{
    [CascadingParameter] public SfDialog? Dialog { get; set; }
    [Parameter] public EventCallback<BeforeCloseEventArgs> OnClose { get; set; }
    [Parameter] public EventCallback<OverlayModalClickEventArgs> OnOverlayModalClick { get; set; }

    protected override void OnParametersSet()
    {
        if (Dialog == null) return;
        Dialog.OnClose = OnClose;
        Dialog.OnOverlayModalClick = OnOverlayModalClick;
    }
}

/// <summary>The opening effect; the stand-in shows the dialog at once whatever it is.</summary>
public class DialogAnimationSettings : ComponentBase
{
    [Parameter] public DialogEffect Effect { get; set; }
}
