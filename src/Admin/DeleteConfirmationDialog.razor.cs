using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Popups;

namespace TELTATRO.Identity.UI.BlazorComponents.Admin;

/// <summary>Confirmation dialog shown before removing a user from the organization.</summary>
public partial class DeleteConfirmationDialog
{
    private SfDialog _dialog;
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
            return string.IsNullOrEmpty(displayName)
                ? RecordFriendlyIDFunc()
                : $"{displayName} ({RecordFriendlyIDFunc()})";
        }
    }

    private async Task NoClicked() => await _dialog.HideAsync();

    private async Task YesClicked()
    {
        // Hides the dialog and renders before Confirmed runs, so the dialog is already gone while
        // the removal is awaited.
        _isVisible = false;
        StateHasChanged();
        await Confirmed.InvokeAsync();
    }

    public void ShowDialog() => _isVisible = true;

    /// <summary>
    /// Closing by the icon or Escape clears the bound flag too, so the next ShowDialog turns it
    /// from false to true again.
    /// </summary>
    private void Close() => _isVisible = false;
}
