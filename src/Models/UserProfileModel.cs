namespace TELTATRO.Identity.UI.BlazorComponents.Models
{
    /// <summary>
    /// The signed-in user's profile as the profile form edits it.
    /// </summary>
    public class UserProfileModel
    {
        public string? Username { get; set; }
        public string? Email { get; set; }
        public string? PhoneNumber { get; set; }
        public bool IsEmailConfirmed { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Color { get; set; }
    }
}
