using System.Threading.Tasks;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.Client.Extensions;
using TELTATRO.Identity.UI.BlazorComponents.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Notifications;

namespace TELTATRO.Identity.UI.BlazorComponents.EndUser;

/// <summary>
///     Represents the base component for rendering change password   
/// </summary>
public partial class ChangePasswordComponent : ComponentBase
{
    #region Private Fields
    private string BoxBorderCssPassword;


    private string[] PasswordValidationErrors;
    private (int Score, string ScoreText) PasswordStrength;

    private ChangePasswordModel PasswordModel;
    private bool IsSubmitInProgress;

    private readonly Dictionary<string, object> SubmitButtonAttributes = new Dictionary<string, object>
    {
        {"tabindex", "4"},
        {"id", "submit-button"}
    };

    private Syncfusion.Blazor.SplitButtons.SfProgressButton SubmitButton;
    SfToast ToastObj;
    const string ToastPosition = "Right";
    #endregion

    [Inject] public NavigationManager NavigationManager { get; set; }
    [Inject] public IIdentityUserCommands UserCommands { get; set; }
    [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    
    [Parameter]
    public EventCallback PasswordChanged { get; set; }
    

    private bool IsFormValid()
    {
        return PasswordModel.IsValidPassword();
    }

    protected override void OnInitialized()
    {
        PasswordModel = new();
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
            : PasswordModel.IsValidPassword()
                ? "e-success"
                : "e-error";
    }

    private EditContext editContextForChangePassword;

    /// <summary>
    /// Being async void, callers cannot await this; the catch turns any failure into a warning
    /// toast and the finally always ends the button progress and rerenders.
    /// </summary>
    private async void OnSubmitClick()
    {
        try
        {
            // Returning here still runs the finally block.
            if (!editContextForChangePassword.Validate())
                return; //We can break early as our own password model and password fields don't use DataAnnotationsValidator for validation feedback by default ...doing so might confuse the user

            if (IsSubmitInProgress)
                return;

            IsSubmitInProgress = true;
            StateHasChanged();
            await SubmitButton.StartAsync();
            // Recomputed from the current model so that messages from earlier typing are replaced.
            PasswordValidationErrors = PasswordModel.GetPasswordValidationErrors();

            if (IsFormValid())
            {
                string? id = (await AuthenticationStateProvider.GetAuthenticationStateAsync()).User.GetUserID();
                IReadOnlyList<string>? errors = await UserCommands.ChangePassword(id!, PasswordModel.NewPassword);

                // A null or empty list means the change succeeded; server errors are shown after
                // the local ones.
                if (errors != null && errors.Any())
                {
                    // Append the errors from the change-password call to the password validation errors.
                    PasswordValidationErrors = PasswordValidationErrors.Concat(errors).ToArray();
                    // The entered password stays in the form so that it can be corrected.
                    return;
                }
                else
                {
                    // A new model and EditContext clear both inputs and their validation messages.
                    ResetForm();
                    await ToastObj.ShowAsync(new ToastModel { Title = "Success!", Content = "Password has changed successfully", CssClass = "e-toast-success", Icon = "e-success toast-icons"});
                    await this.PasswordChanged.InvokeAsync();
                }
            }

        }
        catch (Exception ex)
        {
            await ToastObj.ShowAsync(new ToastModel { Title = "Warning!", Content = "Password change failed", CssClass = "e-toast-warning", Icon = "e-warning toast-icons" });
        }
        finally
        {
            IsSubmitInProgress = false;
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
        editContextForChangePassword = new EditContext(PasswordModel);
        StateHasChanged();
    }

    #region Html-creating helper methods (I don't prefer cluttering the html file with logic, so using helper methods)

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

    /// <summary>
    /// Returns width based on password strength 
    /// </summary>
    /// <returns></returns>
    private string GetPasswordMeterWidth()
    {
        // Example: score 0 gives 20%, 2 gives 60%, 4 gives 100%.
        return (20 + PasswordStrength.Score * 20).ToString() + "%";
    }
    #endregion

    private async Task OnChangePassword(ChangeEventArgs changeventArgs)
    { 
        BoxBorderCssPassword = ""; 
        PasswordModel.NewPassword = changeventArgs.Value?.ToString();
                 
        // Empty input leaves the last score in place; the meter is hidden in the markup then
        // anyway.
        if (!PasswordModel.NewPassword.IsNullOrEmpty())
        {
            // An invalid password always shows score 0 with a prompt rather than its evaluated
            // strength.
            PasswordStrength =  PasswordModel.IsValidPassword() ? PasswordModel.EvaluatePasswordStrength() : (0, "Keep going...");
        }
        PasswordValidationErrors = PasswordModel.GetPasswordValidationErrors();
    }
}
