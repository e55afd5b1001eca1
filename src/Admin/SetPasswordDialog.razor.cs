/*
 * Code-behind for a dialog that sets one user's password. ShowDialog opens it, ChangePassword
 * sends NewPassword for UserRecord through the injected user commands, and each result goes to the
 * parent through Closed. Closed carries Success, Failure with the returned errors, or Cancelled
 * from Close.
 */
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.Client.Admin.Model;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;
using TELTATRO.Identity.UI.BlazorComponents.Commands;
using TELTATRO.Identity.UI.BlazorComponents.Models;
using TELTATRO.Identity.UI.BlazorComponents.Shared;

namespace TELTATRO.Identity.UI.BlazorComponents.Admin;

public partial class SetPasswordDialog
{
    private SfDialog _dialog = null!;
    private string? _exceptionMessage;
    private bool _isVisible;

    [Parameter]
    public UserRecord UserRecord { get; set; } = null!;

    [Parameter]
    public EventCallback<(DialogResult result, UserRecord userRecord, IEnumerable<string>? errors)> Closed { get; set; }

    [Inject]
    private IIdentityUserCommands UserCommands { get; set; } = null!;

    public string NewPassword { get; set; } = null!;

    private async Task ChangePassword()
    {
        try
        {
            var errors = await UserCommands.ChangePassword(UserRecord.ID, NewPassword);

            // A null or empty error list counts as success. Any entry gives Failure, and Closed is
            // raised before the dialog is hidden.
            if (errors != null && errors.Any())
            {
                await Closed.InvokeAsync((DialogResult.Failure, UserRecord, errors));
                await _dialog.HideAsync();
                return;
            }

            // The entered password is cleared after a success so it does not stay in the field.
            NewPassword = "";
            StateHasChanged();

            await Closed.InvokeAsync((DialogResult.Success, UserRecord, errors));
            await _dialog.HideAsync();
        }
        catch (Exception e)
        {
            // An exception neither closes the dialog nor raises Closed. Its message is kept and
            // the component re-renders so the user can retry.
            _exceptionMessage = e.Message;
            StateHasChanged();
        }
    }

    public void ShowDialog()
    {
        _isVisible = true;
    }

    private async Task Close(object args)
    {
        // Cancelled is reported only while the SfDialog still says it is visible.
        if (_dialog.Visible)
        {
            await Closed.InvokeAsync((DialogResult.Cancelled, UserRecord, null));
            _isVisible = false;
        }
    }
}
