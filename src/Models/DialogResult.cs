namespace TELTATRO.Identity.UI.BlazorComponents.Models
{
    /// <summary>
    /// Outcomes a dialog reports to its caller, such as through Closed.
    /// </summary>
    public enum DialogResult
    {
        Cancelled,
        Success,
        Failure,
        Confirmed
    }
}
