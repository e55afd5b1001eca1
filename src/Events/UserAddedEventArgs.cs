using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Models;

namespace TELTATRO.Identity.UI.BlazorComponents.Events;

/// <summary>
/// Provides data for the user added event, which can be either the DialogResult or an error message if the user addition failed.
/// </summary>
public class UserAddedEventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UserAddedEventArgs"/> class.
    /// Leaves every property at its default, so ErrorMessage and UserRecord are null.
    /// </summary>
    public UserAddedEventArgs()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UserAddedEventArgs"/> class with the specified dialog result, error message, and created user record.
    /// Outcome is Created when the caller leaves it out.
    /// </summary>
    /// <param name="dialogResult"><see cref="Models.DialogResult"/> </param>
    /// <param name="errorMessage">Error message</param>
    /// <param name="basicUserInfo">Basic user info record</param>
    public UserAddedEventArgs(DialogResult dialogResult, string errorMessage, UserRecord basicUserInfo,
        UserAddedOutcome outcome = UserAddedOutcome.Created)
    {
        // No consistency is enforced between the three values, so handlers should branch on
        // DialogResult and null-check ErrorMessage and UserRecord.
        DialogResult = dialogResult;
        ErrorMessage = errorMessage;
        // The basicUserInfo argument becomes UserRecord. With the parameterless constructor both
        // stay null and DialogResult keeps its enum default until set.
        UserRecord = basicUserInfo;
        Outcome = outcome;
    }

    /// <summary>
    /// Represents result of adding user. Success or Failed OR Cancel.
    /// </summary>
    public DialogResult DialogResult { get; set; }

    /// <summary>
    /// Error message, if the user addition failed. This could be due to various reasons, such as validation errors, network issues, or server-side errors. 
    /// The UI component can use this message to display meaningful feedback to the user, indicating what went wrong during the user addition process.
    /// </summary>
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Created user record in database
    /// </summary>
    public UserRecord UserRecord { get; set; }

    public UserAddedOutcome Outcome { get; set; }
}
