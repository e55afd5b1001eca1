using TELTATRO.Common.Logging;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.Client.Admin.Model;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Popups;
using TELTATRO.Identity.UI.BlazorComponents.Models;

namespace TELTATRO.Identity.UI.BlazorComponents.Admin;

/// <summary>
/// Edits a user's first and last name. The email is shown but not changed.
/// </summary>
public partial class EditUserDialog
{
    // Visibility is never bound; the dialog opens and closes only through ShowAsync and
    // HideAsync on the captured reference.
    private SfDialog _editUserDialog;
    private UserRecord _originalUser = new();
    private UserRecord _editedUser = new();
    private bool _saveInProgress;
    private string _firstNameError;
    private string _lastNameError;
    private string _saveError;

    [Inject] private IErrorLogger ErrorLogger { get; set; }
    [Inject] private IIdentityUserCommands UserCommands { get; set; }

    [Parameter] public EventCallback<(DialogResult Result, UserRecord User)> Closed { get; set; }

    /// <summary>Opens the dialog for one user. The edit happens on a copy, which is saved only on confirm.</summary>
    /// <remarks>
    /// Must be called after the first render, because _editUserDialog is only assigned by the
    /// reference capture. The saving flag is cleared in case an earlier save did not finish.
    /// </remarks>
    public async Task ShowDialog(UserRecord user)
    {
        // Clears state left over from an earlier opening, such as the error from a failed save.
        _saveInProgress = false;
        _firstNameError = null;
        _lastNameError = null;
        _saveError = null;
        _originalUser = user;
        // Edits go to this copy, so the caller's record changes only after a successful save, and
        // Cancel returns it untouched.
        _editedUser = new UserRecord
            {
                ID = user.ID,
                UserName = user.UserName,
                Email = user.Email,
                PhoneNumber = user.PhoneNumber,
                FirstName = user.FirstName,
                LastName = user.LastName,
                IsLocked = user.IsLocked,
                Enabled = user.Enabled,
            };
        await _editUserDialog.ShowAsync();
    }

    private async Task CancelOutOfDialog()
    {
        if (Closed.HasDelegate)
        {
            await Closed.InvokeAsync((DialogResult.Cancelled, _originalUser));
        }
        await _editUserDialog.HideAsync();
    }

    /// <summary>
    /// Sends the edited name to the server. The dialog closes only once the server has confirmed the
    /// save, so a name that was never stored is never left on screen as though it had been.
    /// </summary>
    private async Task HandleValidSubmit()
    {
        _saveError = null;
        // The form has no validator, so OnValidSubmit runs on every submit. Blank or
        // whitespace-only names are rejected here.
        _firstNameError = string.IsNullOrWhiteSpace(_editedUser.FirstName) ? "Enter a first name." : null;
        _lastNameError = string.IsNullOrWhiteSpace(_editedUser.LastName) ? "Enter a last name." : null;
        if (_firstNameError != null || _lastNameError != null)
        {
            return;
        }

        _editedUser.FirstName = _editedUser.FirstName.Trim();
        _editedUser.LastName = _editedUser.LastName.Trim();

        // Both buttons are disabled while a save runs, which stops a second submit or
        // a cancel during UpdateUser.
        _saveInProgress = true;
        // Re-renders at once so the disabled buttons and wait text show before the awaited update.
        // Renders now so both buttons are disabled before the save is awaited, which blocks a
        // second submit.
        StateHasChanged();
        try
        {
            await UserCommands.UpdateUser(_editedUser);
        }
        catch (Exception ex)
        {
            ErrorLogger.AddToErrorLog(ex, LogMetaData.None);
            _saveError = $"{_editedUser.Email} could not be saved. Nothing was changed.";
            // The typed values stay in the form, so the admin can retry.
            _saveInProgress = false;
            return;
        }

        // Only the two names are copied back, because they are the only fields the form edits.
        _originalUser.FirstName = _editedUser.FirstName;
        _originalUser.LastName = _editedUser.LastName;

        if (Closed.HasDelegate)
        {
            await Closed.InvokeAsync((DialogResult.Success, _editedUser));
        }
        await _editUserDialog.HideAsync();
        _saveInProgress = false;
    }
}
