using System;

namespace TELTATRO.Identity.UI.BlazorComponents.Events;

/// <summary>
/// Contains information about a user being deleted from the system.
/// Sealed and read-only; it carries only the deleted user's ID.
/// </summary>
public sealed class UserDeletedEventArgs : EventArgs
{
    /// <summary>
    /// Create a new instance of <see cref="UserDeletedEventArgs"/> for the user with the specified user ID.
    /// </summary>
    /// <param name="userID">The unique identifier for the user that was deleted.</param>
    public UserDeletedEventArgs(string userID)
    {
        // userID is not checked, so a null or empty value passes through despite the non-nullable
        // property type.
        UserID = userID;
    }

    /// <summary>
    /// The unique identifier for the user that was deleted.
    /// </summary>
    public string UserID { get; }
}
