// Stand-in for the Syncfusion.Blazor.SplitButtons progress button (Syncfusion.Blazor is not served
// here): a button that shows a busy state between StartAsync and StopAsync/EndProgressAsync.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.SplitButtons;

public enum SpinPosition { Left, Right, Top, Bottom, Center }

/// <summary>Where the spinner shows; the stand-in always shows it after the text.</summary>
public class ProgressButtonSpinSettings : ComponentBase
{
    [Parameter] public SpinPosition Position { get; set; }
}

public class SfProgressButton : ComponentBase
{
    private bool _busy;

    [Parameter] public string? Content { get; set; }
    [Parameter] public bool IsPrimary { get; set; }
    [Parameter] public string? CssClass { get; set; }
    /// <summary>
    /// Ignored by this stub, where the busy state ends only on StopAsync or EndProgressAsync;
    /// Syncfusion's button ends its progress once this many milliseconds pass.
    /// </summary>
    [Parameter] public double Duration { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

    public Task StartAsync() => SetBusy(true);

    public Task StopAsync() => SetBusy(false);

    public Task EndProgressAsync() => SetBusy(false);

    private async Task SetBusy(bool busy)
    {
        _busy = busy;
        await InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddMultipleAttributes(2, Attributes);
        builder.AddAttribute(3, "class", $"e-btn e-progress-btn {(IsPrimary ? "e-primary " : "")}{CssClass}".Trim());
        builder.AddAttribute(4, "aria-busy", _busy ? "true" : "false");
        builder.AddAttribute(5, "onclick", OnClick);
        builder.AddContent(6, Content);
        if (_busy)
        {
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "e-spinner");
            builder.AddContent(9, " …");
            builder.CloseElement();
        }
        builder.AddContent(10, ChildContent);
        builder.CloseElement();
    }
}
