namespace TELTATRO.Identity.UI.BlazorComponents.Models
{
    /// <summary>
    /// Kinds of value a username can be: an email address or a phone number.
    /// </summary>
    public enum UsernameType
    {
        Email,
        Phone
    }
}
