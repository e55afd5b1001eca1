using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Models;

namespace TELTATRO.Identity.UI.BlazorComponents.Events;

/// <summary>
/// Contains information about a user being edited in the system.
/// </summary>
public class UserEditedEventArgs
{
    /// <summary>
    /// Create a new instance of <see cref="UserEditedEventArgs"/>.
    /// Leaves DialogResult at its default value and UserRecord null until they are set.
    /// </summary>
    public UserEditedEventArgs()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UserEditedEventArgs"/> class with the specified dialog result and user record.
    /// </summary>
    /// <param name="dialogResult"><see cref="Models.DialogResult"/> </param>
    /// <param name="userRecord">Basic user info record</param>
    public UserEditedEventArgs(DialogResult dialogResult, UserRecord userRecord)
    {
        DialogResult = dialogResult;
        // Nothing ties UserRecord to DialogResult, so handlers must null-check it whatever the
        // result.
        UserRecord = userRecord;
    }

    /// <summary>
    /// Represents result of editing user. Success or Failed OR Cancel.
    /// </summary>
    public DialogResult DialogResult { get; set; }

    /// <summary>
    /// Edited user record
    /// </summary>
    public UserRecord UserRecord { get; set; }
}
