using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Popups;

namespace TELTATRO.Identity.UI.BlazorComponents.Admin;

/// <summary>Confirmation dialog shown before removing a user from the organization.</summary>
public partial class DeleteConfirmationDialog
{
    private SfDialog _dialog;
    // Visible is bound two-way to _isVisible through VisibleChanged, so ShowDialog only needs
    // a re-render to open the dialog.
    private bool _isVisible;

    /// <summary>Id of the record being removed, e.g. its email.</summary>
    [Parameter] public Func<string> RecordFriendlyIDFunc { get; set; }

    /// <summary>Display name of the record being removed, e.g. the person's full name. Optional.</summary>
    [Parameter] public Func<string> RecordDisplayNameFunc { get; set; }

    /// <summary>Raised when the user confirms the removal.</summary>
    [Parameter] public EventCallback<bool> Confirmed { get; set; }

    /// <summary>The name and the email combined, once the name is known. The email alone otherwise.</summary>
    private string WhoIsRemoved
    {
        get
        {
            // The display name is optional, so a missing delegate counts as an empty name and only
            // the id is shown. A name "Name" with the id "id" gives "Name (id)".
            var displayName = RecordDisplayNameFunc?.Invoke();
            // RecordFriendlyIDFunc must be set before the dialog renders; a null value throws
            // here.
            return string.IsNullOrEmpty(displayName)
                ? RecordFriendlyIDFunc()
                : $"{displayName} ({RecordFriendlyIDFunc()})";
        }
    }

    private async Task NoClicked() => await _dialog.HideAsync();

    /// <summary>
    /// The dialog is hidden before Confirmed runs, so the host's delete work happens with the
    /// dialog already closed.
    /// </summary>
    private async Task YesClicked()
    {
        // Hides the dialog and renders before Confirmed runs, so the dialog is already gone while
        // the removal is awaited.
        _isVisible = false;
        StateHasChanged();
        await Confirmed.InvokeAsync();
    }

    /// <summary>
    /// Sets the flag only; the dialog opens on the next render, which follows the host's event
    /// handler.
    /// </summary>
    public void ShowDialog() => _isVisible = true;

    /// <summary>
    /// Closing by the icon or Escape clears the bound flag too, so the next ShowDialog turns it
    /// from false to true again.
    /// </summary>
    // Any close path, including the close icon, resets _isVisible so the next ShowDialog
    // is seen as a change.
    private void Close() => _isVisible = false;
}
