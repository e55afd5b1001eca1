using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Models;

namespace TELTATRO.Identity.UI.BlazorComponents.Events;

public class UserEditedEventArgs
{
    /// <summary>
    /// Leaves DialogResult at its default value and UserRecord null until they are set.
    /// </summary>
    public UserEditedEventArgs()
    {
    }

    public UserEditedEventArgs(DialogResult dialogResult, UserRecord userRecord)
    {
        DialogResult = dialogResult;
        UserRecord = userRecord;
    }

    public DialogResult DialogResult { get; set; }

    public UserRecord UserRecord { get; set; }
}
