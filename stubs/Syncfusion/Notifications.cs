// Stand-in for the Syncfusion.Blazor.Notifications toast (Syncfusion.Blazor is not served here):
// ShowAsync shows the toast's title and content until the next one.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Notifications;

public class ToastModel
{
    public string? Title { get; set; }
    public string? Content { get; set; }
    public string? CssClass { get; set; }
    public string? Icon { get; set; }
}

/// <summary>Where the toast shows; the stand-in shows it in place.</summary>
public class ToastPosition : ComponentBase
{
    [Parameter] public string? X { get; set; }
}

public class SfToast : ComponentBase
{
    private ToastModel? _shown;

    [Parameter] public RenderFragment? ChildContent { get; set; }

    public async Task ShowAsync(ToastModel toast)
    {
        _shown = toast;
        await InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, ChildContent);
        if (_shown == null) return;
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", $"e-toast {_shown.CssClass}");
        builder.AddAttribute(3, "role", "alert");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "e-toast-title");
        builder.AddContent(6, _shown.Title);
        builder.CloseElement();
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "e-toast-content");
        builder.AddContent(9, _shown.Content);
        builder.CloseElement();
        builder.CloseElement();
    }
}
