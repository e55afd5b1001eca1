namespace TELTATRO.Identity.UI.BlazorComponents.Auth
{
    /// <summary>
    /// Initial authentication state handed to the application when it starts.
    /// </summary>
    public class InitialApplicationState
    {
        /// <summary>
        /// The anti-forgery token for authenticated requests.
        /// </summary>
        public string XsrfToken { get; set; }
        /// <summary>
        /// The current access token.
        /// </summary>
        public string AccessToken { get; set; }
        /// <summary>
        /// The current refresh token.
        /// </summary>
        public string RefreshToken { get; set; }
        /// <summary>
        /// The expiration timestamp for the current access token.
        /// </summary>
        public DateTimeOffset ExpiresAt { get; set; }
    }
}
