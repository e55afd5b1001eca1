using System;

namespace TELTATRO.Identity.UI.BlazorComponents.Events;

/// <summary>
/// Sealed and read-only; it carries only the deleted user's ID.
/// </summary>
public sealed class UserDeletedEventArgs : EventArgs
{
    public UserDeletedEventArgs(string userID)
    {
        UserID = userID;
    }

    public string UserID { get; }
}
