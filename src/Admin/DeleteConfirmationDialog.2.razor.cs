using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;

namespace TELTATRO.Identity.UI.BlazorComponents.Admin;

/// <summary>
/// Modal "Delete User" confirmation; the host calls ShowDialog and receives Confirmed only after
/// Yes is clicked.
/// </summary>
public class DeleteConfirmationDialog : ComponentBase
{
    private SfDialog? _dialog;
    private bool _isVisible;

    [Parameter]
    public Func<string>? RecordFriendlyIDFunc { get; set; }

    [Parameter]
    public EventCallback<bool> Confirmed { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfDialog>(0);
        builder.AddComponentParameter(1, "ID", "DeleteConfirmationDialog");
        builder.AddComponentParameter(2, "Width", "400px");
        builder.AddComponentParameter(3, "IsModal", true);
        builder.AddComponentParameter(4, "Target", "#targetDeleteConfirmation");
        builder.AddComponentParameter(5, "ShowCloseIcon", true);
        // Visible is bound two-way to _isVisible through VisibleChanged, so ShowDialog only needs
        // a re-render to open the dialog.
        builder.AddComponentParameter(6, "Visible", _isVisible);
        builder.AddComponentParameter(7, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { _isVisible = value; }));
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(dialogContent =>
        {
            dialogContent.OpenComponent<DialogTemplates>(9);
            dialogContent.AddAttribute(10, "Header", (RenderFragment)(header =>
            {
                header.AddMarkupContent(11, "Delete User");
            }));
            dialogContent.AddAttribute(12, "Content", (RenderFragment)(content =>
            {
                content.AddMarkupContent(13, "Are you sure you want to permanently delete '");
                // RecordFriendlyIDFunc must be set before the dialog renders; a null value throws
                // here.
                content.AddContent(14, RecordFriendlyIDFunc!.Invoke());
                content.AddMarkupContent(15, "' ?");
            }));
            dialogContent.CloseComponent();

            dialogContent.OpenComponent<DialogButtons>(17);
            dialogContent.AddAttribute(18, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(19);
                buttons.AddComponentParameter(20, "Content", "No");
                buttons.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NoClicked));
                buttons.CloseComponent();

                buttons.OpenComponent<DialogButton>(23);
                buttons.AddComponentParameter(24, "Content", "Yes");
                buttons.AddComponentParameter(25, "IsPrimary", true);
                buttons.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, YesClicked));
                buttons.CloseComponent();
            }));
            dialogContent.CloseComponent();

            dialogContent.OpenComponent<DialogEvents>(28);
            // Any close path, including the close icon, resets _isVisible so the next ShowDialog
            // is seen as a change.
            dialogContent.AddComponentParameter(29, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, Close));
            dialogContent.CloseComponent();

            dialogContent.OpenComponent<DialogAnimationSettings>(31);
            dialogContent.AddComponentParameter(32, "Effect", DialogEffect.None);
            dialogContent.CloseComponent();
        }));
        // The captured reference is what NoClicked and YesClicked hide; it is only set after the
        // first render.
        builder.AddComponentReferenceCapture(33, value => _dialog = (SfDialog)value);
        builder.CloseComponent();
    }

    private async Task NoClicked()
    {
        await _dialog!.HideAsync();
    }

    /// <summary>
    /// The dialog is hidden before Confirmed runs, so the host's delete work happens with the
    /// dialog already closed.
    /// </summary>
    private async Task YesClicked()
    {
        await _dialog!.HideAsync();
        await Confirmed.InvokeAsync();
    }

    /// <summary>
    /// Sets the flag only; the dialog opens on the next render, which follows the host's event
    /// handler.
    /// </summary>
    public void ShowDialog()
    {
        _isVisible = true;
    }

    private void Close()
    {
        _isVisible = false;
    }
}
