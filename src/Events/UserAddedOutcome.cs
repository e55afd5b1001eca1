namespace TELTATRO.Identity.UI.BlazorComponents.Events;

/// <summary>
/// Whether adding a user made a new account or restored the access of an existing one.
/// </summary>
public enum UserAddedOutcome
{
    Created,
    Restored
}
