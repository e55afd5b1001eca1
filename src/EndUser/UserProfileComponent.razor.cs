/*
 * Lets the signed-in user view and edit their own profile. After the first render it resolves the
 * user from the authentication state, loads them into userProfile and records the stored color. A
 * valid submit fetches the user again, writes the changes through the identity commands and raises
 * ProfileUpdated. Failures are logged with the tenant code and shown as encoded text.
 * _originalColor is the baseline that decides whether the color attribute is sent at all.
 */
using TELTATRO.Common.Logging;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Models;
using TELTATRO.Identity.UI.BlazorComponents.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Newtonsoft.Json;
using TELTATRO.Identity.UI.BlazorComponents.Extensions;
using System.Net;

namespace TELTATRO.Identity.UI.BlazorComponents.EndUser
{
    public partial class UserProfileComponent
    {
        private bool _isBusy;
        private bool _isInitialLoading = true;
        private bool _isVerificationEmailSent;
        private bool _isVerificationEmailSendProgress;
        /// <summary>
        /// Holds the last error message, HTML-encoded before wrapping so markup in exception text
        /// shows as plain text.
        /// </summary>
        private MarkupString _errorMarkupString;
        public UserProfileModel userProfile = new UserProfileModel();
        private string? _originalColor;

        [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject] IIdentityUserQueries UserQueries { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] IIdentityUserCommands UserCommands { get; set; }
        [Inject] IErrorLogger ErrorLogger { get; set; }
        [Inject] IEmailSender EmailSender { get; set; }

        [Parameter, EditorRequired] public required string TenantCode { get; set; }
        [Parameter, EditorRequired] public required string EmailAddressEditConfirmationEmailTitle { get; set; }
        [Parameter, EditorRequired] public required string EmailAddressEditConfirmationEmailBody { get; set; }
        [Parameter] public EventCallback<UserProfileModel> ProfileUpdated { get; set; }

        /// <summary>
        /// Fetches the user afresh rather than reusing the loaded one, so RunCommand compares
        /// against the currently stored email; the busy flag is cleared in finally even when the
        /// update fails.
        /// </summary>
        private async Task HandleValidSubmit()
        {
            try
            {
                _isBusy = true;
                var user = await GetAuthenticatedUser();
                await RunCommand(user, userProfile);
                await ProfileUpdated.InvokeAsync(userProfile);
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
            finally
            {
                _isBusy = false;
            }
        }

        private void ClearColor()
        {
            userProfile.Color = null;
        }

        /// <summary>
        /// Calling StateHasChanged before the await lets the in-progress state render while the
        /// email is being sent.
        /// </summary>
        private async Task SendVerificationEmail()
        {
            _isVerificationEmailSent = true;
            _isVerificationEmailSendProgress = true;
            StateHasChanged();
            await EmailSender.SendEmailAsync(userProfile.Email, EmailAddressEditConfirmationEmailTitle, EmailAddressEditConfirmationEmailBody);
            _isVerificationEmailSendProgress = false;
            _isVerificationEmailSent = true;
        }

        private async Task<UserDetail> GetAuthenticatedUser()
        {
            var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
            var userID = authState.User.GetUserID();
            return await UserQueries.GetUser(userID);
        }

        /// <summary>
        /// Loads only on the first render; _isInitialLoading is cleared in finally, so the view
        /// leaves its loading state even when loading fails.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                try
                {
                    var authenticatedUser = await GetAuthenticatedUser();
                    LoadProfileModel(authenticatedUser);
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
                finally
                {
                    _isInitialLoading = false;
                    StateHasChanged();
                }
            }
        }

        private void HandleError(Exception ex)
        {
            ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(TenantCode));
            _errorMarkupString = new MarkupString(WebUtility.HtmlEncode(ex.Message));
            StateHasChanged();
        }

        private void LoadProfileModel(UserDetail user)
        {
            // Captured before building the model so a later submit can tell whether the color was
            // edited.
            _originalColor = ReadAttribute(user, "user_color");
            userProfile = new UserProfileModel()
            {
                Username = user.UserName,
                Email = user.Email,
                PhoneNumber = user.PhoneNumber,
                IsEmailConfirmed = user.EmailVerified,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Color = _originalColor
            };
        }

        /// <summary>
        /// Returns the first value stored under key, or null when the attributes, the key or its
        /// values are missing or empty.
        /// </summary>
        private static string? ReadAttribute(UserDetail user, string key)
        {
            if (user.Attributes != null && user.Attributes.TryGetValue(key, out var values))
            {
                return values?.FirstOrDefault();
            }
            return null;
        }

        public async Task RunCommand(UserDetail user, UserProfileModel profile)
        {
            // The email goes through its own command before the profile update, and only when it
            // differs from the stored one.
            if (profile.Email != user.Email)
            {
                await UserCommands.SetEmail(user.ID, profile.Email);
            }

            UserProfileUpdate update = new UserProfileUpdate()
            {
                FirstName = profile.FirstName,
                LastName = profile.LastName,
                Email = profile.Email,
                PhoneNumber = profile.PhoneNumber
            };

            // The attribute is sent only when the color changed. For example, stored "#ff0000"
            // cleared to "" sends user_color as null, and whitespace counts as cleared.
            if (profile.Color != _originalColor)
            {
                update.Attributes = new Dictionary<string, string?>
                {
                    ["user_color"] = string.IsNullOrWhiteSpace(profile.Color) ? null : profile.Color
                };
            }

            await UserCommands.UpdateUserProfile(user.ID, update);
            // Moves the baseline forward so a later submit with the same color sends no attribute.
            _originalColor = profile.Color;
        }
    }
}
