using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Models;

namespace TELTATRO.Identity.UI.BlazorComponents.Events;

/// <summary>
/// Contains information about a user being edited in the system.
/// </summary>
public class UserEditedEventArgs
{
    /// <summary>
    /// Represents result of editing user. Success or Failed OR Cancel.
    /// </summary>
    public DialogResult DialogResult { get; set; }

    /// <summary>
    /// Create a new instance of <see cref="UserEditedEventArgs"/>.
    /// </summary>
    public UserEditedEventArgs() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="UserEditedEventArgs"/> class with the specified dialog result and user record.
    /// </summary>
    /// <param name="dialogResult"><see cref="Models.DialogResult"/> </param>
    /// <param name="userRecord">Basic user info record</param>
    public UserEditedEventArgs(DialogResult dialogResult, UserRecord? userRecord)
    {
        // With the parameterless constructor, DialogResult stays at its enum default and
        // UserRecord stays null until set.
        DialogResult = dialogResult;
        // Nothing ties UserRecord to DialogResult, so handlers must null-check it whatever the
        // result.
        UserRecord = userRecord;
    }

    /// <summary>
    /// Edited user record
    /// </summary>
    public UserRecord? UserRecord { get; set; }
}
