using TELTATRO.Common.OtherExtensions;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.UI.BlazorComponents.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.SplitButtons;
using TELTATRO.Identity.UI.BlazorComponents.Models;
using SpinPosition = Syncfusion.Blazor.SplitButtons.SpinPosition;

namespace TELTATRO.Identity.UI.BlazorComponents.EndUser
{
    /// <summary>
    ///     Represents the base component for rendering change password   
    /// </summary>
    public partial class ChangePasswordComponent
    {
        [Inject] public NavigationManager NavigationManager { get; set; } = null!;
        [Inject] public IIdentityUserCommands UserCommands { get; set; } = null!;
        [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;
        [Parameter] public EventCallback PasswordChanged { get; set; }

        private readonly Dictionary<string, object> SubmitButtonAttributes
               = new Dictionary<string, object>()
               {
                    {"tabindex", "4"},
                    {"id", "submit-button"}
               };

        private string BoxBorderCssPassword = null!;
        private string[] PasswordValidationErrors = null!;
        private (int Score, string Caption) PasswordStrength;
        private ChangePasswordModel PasswordModel = null!;
        private bool IsSubmitInProgress = false;
        SfProgressButton SubmitButton = null!;
        SfToast ToastObj = null!;
        private const string ToastPosition = "Right";

        private EditContext editContextForChangePassword = null!;
        private bool IsFormValid()
        {
            return PasswordModel.IsValidPassword();
        }

        protected override void OnInitialized()
        {
            PasswordModel = new ChangePasswordModel();
            editContextForChangePassword = new EditContext(PasswordModel);
            IsSubmitInProgress = false;
        }

        /// <summary>
        /// Handles associated with password input
        /// </summary>
        /// <param name="focusEventArgs"></param>
        private void OnBlurPasswordInput(FocusEventArgs focusEventArgs)
        {
            BoxBorderCssPassword = string.IsNullOrEmpty(PasswordModel.NewPassword)
                ? ""
                : (
                    PasswordModel.IsValidPassword()
                        ? "e-success"
                        : "e-error"
                );
        }

        /// <summary>
        /// Being async void, callers cannot await this; the catch turns any failure into a warning
        /// toast and the finally always ends the button progress and rerenders.
        /// </summary>
        private async void OnSubmitClick()
        {
            // A second click while a submission is still awaiting returns here, before the finally
            // block, so it neither clears the flag nor ends the first submission's progress.
            if (IsSubmitInProgress) return;
            try
            {
                // Returning here still runs the finally block.
                if (!editContextForChangePassword.Validate()) return;

                IsSubmitInProgress = true;
                StateHasChanged();

                await SubmitButton.StartAsync();

                // This rebuilds the list from the current model, so server errors from an earlier
                // attempt are dropped.
                // Recomputed from the current model so that messages from earlier typing are replaced.
                PasswordValidationErrors = PasswordModel.GetPasswordValidationErrors();

                if (IsFormValid())
                {
                    var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
                    var userID = authState.User.GetUserID();
                    var failures = await UserCommands.ChangePassword(userID, PasswordModel.NewPassword);
                    
                    // A null or empty list means the change succeeded; server errors are shown after
                    // the local ones.
                    if (failures is not null && failures.Any())
                    {
                        // Append the errors from the change-password call to the password validation errors.
                        PasswordValidationErrors = PasswordValidationErrors.Concat(failures).ToArray();
                        // The form is left filled in so the user can correct the password. The
                        // server's messages are shown after the local rule violations.
                        // The entered password stays in the form so that it can be corrected.
                        return;
                    }

                    // A new model and EditContext clear both inputs and their validation messages.
                    ResetForm();
                    await ToastObj.ShowAsync(new ToastModel
                    {
                        Title = "Success!",
                        Content = "Password has changed successfully",
                        CssClass = "e-toast-success",
                        Icon = "e-success toast-icons"
                    });

                    await PasswordChanged.InvokeAsync();
                }
            }
            catch (Exception ex)
            {
                await ToastObj.ShowAsync(new ToastModel
                {
                    Title = "Warning!",
                    Content = "Password change failed",
                    CssClass = "e-toast-warning",
                    Icon = "e-warning toast-icons"
                });
            }
            finally
            {
                IsSubmitInProgress = false;
                // The button's Duration is 999999, so the spinner keeps running until it is
                // stopped here. This finally block also runs after the early return on server
                // failures.
                // Duration in the markup is 999999 ms, so the progress normally runs until it is ended
                // here.
                await SubmitButton.StopAsync();
                await SubmitButton.EndProgressAsync();
                StateHasChanged();
            }
        }

        private void ResetForm()
        {
            PasswordModel = new ChangePasswordModel();
            // The EditForm is bound to this context, so a new model needs a new context. Old
            // validation messages are dropped with it.
            editContextForChangePassword = new EditContext(PasswordModel);
            StateHasChanged();
        }

        /// <summary>
        /// Returns bg-<something> based on password strength 
        /// </summary>
        /// <returns></returns>
        private string GetPasswordMeterBgColor()
        {
            // Scores run from 0 to 4; anything else falls back to the danger colour.
            return PasswordStrength.Score switch
            {
                0 => "bg-danger",
                1 => "bg-danger",
                2 => "bg-warning",
                3 => "bg-success",
                4 => "bg-success",
                _ => "bg-danger"
            };
        }

        private async Task OnChangePassword(ChangeEventArgs changeventArgs)
        {
            // This clears the success or error border while typing. It is set again on blur.
            BoxBorderCssPassword = "";
            PasswordModel.NewPassword = changeventArgs.Value?.ToString();

            // Empty input leaves the last score in place; the meter is hidden in the markup then
            // anyway.
            if(!PasswordModel.NewPassword.IsNullOrEmpty())
            {
                // An invalid password always shows score 0 with a prompt rather than its evaluated
                // strength.
                // A password that breaks the rules always shows score 0 with "Keep going...". When
                // the field is empty, the old strength is kept, but the markup hides the meter.
                PasswordStrength = PasswordModel.IsValidPassword()
                    ? PasswordModel.EvaluatePasswordStrength()
                    : (0, "Keep going...");
            }

            PasswordValidationErrors = PasswordModel.GetPasswordValidationErrors();

        }

        /// <summary>
        /// Returns width based on password strength 
        /// </summary>
        /// <returns></returns>
        private string GetPasswordMeterWidth()
        {
            // Example: score 0 gives 20%, 2 gives 60%, 4 gives 100%.
            // The width maps score 0 to 4 onto 20% to 100%, so score 2 gives 60%. Even score 0
            // leaves a visible bar.
            return ((20 + PasswordStrength.Score * 20)).ToString() + "%";
        }
    }
}
