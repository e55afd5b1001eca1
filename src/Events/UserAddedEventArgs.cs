using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Models;

namespace TELTATRO.Identity.UI.BlazorComponents.Events;

public class UserAddedEventArgs
{
    /// <summary>
    /// Leaves every property at its default, so ErrorMessage and UserRecord are null.
    /// </summary>
    public UserAddedEventArgs()
    {
    }

    /// <summary>
    /// Outcome is Created when the caller leaves it out.
    /// </summary>
    public UserAddedEventArgs(DialogResult dialogResult, string errorMessage, UserRecord basicUserInfo,
        UserAddedOutcome outcome = UserAddedOutcome.Created)
    {
        DialogResult = dialogResult;
        ErrorMessage = errorMessage;
        UserRecord = basicUserInfo;
        Outcome = outcome;
    }

    public DialogResult DialogResult { get; set; }

    public string ErrorMessage { get; set; }

    public UserRecord UserRecord { get; set; }

    public UserAddedOutcome Outcome { get; set; }
}
