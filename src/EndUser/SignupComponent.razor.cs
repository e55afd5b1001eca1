/*
 * Runs a Blazor sign-up form that collects an optional full name, either an email or a phone
 * number, and a password into a SignUpModel that OnInitialized creates for the tenant. Blur and
 * input handlers re-run the model's checks. They set border CSS classes, the strength meter values
 * and the password error list, and BuildRenderTree reads these on the next render. Submitting runs
 * a client-side captcha script and checks its token, then sends a SignUpCommand through
 * IUserCommands. On success it emails a confirmation token when an email was given and then does a
 * full-page redirect. Errors from any step go into ValidationError, which the render inserts as
 * raw markup. SubmitButton is captured during render and must exist before OnSubmitClick runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using TELTATRO.Identity.UI.BlazorComponents.Commands;
using TELTATRO.Identity.UI.BlazorComponents.Configuration;
using TELTATRO.Identity.UI.BlazorComponents.Models;
using TELTATRO.Identity.UI.BlazorComponents.Validators;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using TELTATRO.Common.OtherExtensions;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Options;

namespace TELTATRO.Identity.UI.BlazorComponents.EndUser;

public partial class SignupComponent : ComponentBase
{
    /// <summary>
    /// Created in OnInitialized, so it is null before then; the handlers and the render dereference
    /// it without a null check.
    /// </summary>
    public SignUpModel NewUser { get; set; }

    [Inject]
    public IUserCommands UserCommands { get; set; }

    [Inject]
    public IConfirmationEmailSender ConfirmationEmailSender { get; set; }

    [Inject]
    public ICaptchaValidator CaptchaValidator { get; set; }

    [Inject]
    public IJSRuntime JSRuntime { get; set; }

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    /// <summary>
    /// Supplies the sender name and address passed to the confirmation email after a successful
    /// sign-up.
    /// </summary>
    [Inject]
    public IOptions<EmailConfiguration> EmailConfiguration { get; set; }

    /// <summary>
    /// Required: OnInitialized throws ArgumentNullException when it is null or empty, and it is the
    /// only argument to the SignUpModel constructor.
    /// </summary>
    [Parameter]
    public string TenantCode { get; set; }

    /// <summary>
    /// When false, the name row is not rendered and IsFormValid skips the name check.
    /// </summary>
    [Parameter]
    public bool AskForName { get; set; }

    [Parameter]
    public string LogoRelativeURL { get; set; }

    [Parameter]
    public string ValueToCustomerBlurb { get; set; }

    /// <summary>
    /// Parsed case-insensitively into UsernameType at initialisation, so "phone" selects the phone
    /// input; a null or unparseable value keeps the model's default type.
    /// </summary>
    [Parameter]
    public string DefaultEmailOrPhone { get; set; }

    /// <summary>
    /// Passed unchanged into the SignUpCommand on submit.
    /// </summary>
    [Parameter]
    public string[] NewUserInitialSetOfRoleIDs { get; set; }

    /// <summary>
    /// Assigned by the reference capture in the render, so it stays null until the first render
    /// finishes; OnSubmitClick dereferences it with the null-forgiving operator.
    /// </summary>
    public Syncfusion.Blazor.SplitButtons.SfProgressButton? SubmitButton;

    /// <summary>
    /// Each of these four holds an extra class appended to an input group. It is "e-default" at
    /// start, "e-success" or "e-error" after a blur with text, and empty after a blur on an empty
    /// field (for the password, also while typing).
    /// </summary>
    public string BoxBorderCssFullName { get; set; }

    public string BoxBorderCssEmail { get; set; }

    public string BoxBorderCssPhone { get; set; }

    public string BoxBorderCssPassword { get; set; }

    /// <summary>
    /// Names the type the user can switch to: with Email selected it returns "Phone", which renders
    /// as "Use Phone Instead".
    /// </summary>
    public string ToggleText => NewUser?.UsernameType == UsernameType.Email
        ? UsernameType.Phone.ToString()
        : UsernameType.Email.ToString();

    /// <summary>
    /// Refilled from the model on every password input event; each entry renders as its own danger
    /// line, and null or empty renders nothing.
    /// </summary>
    public string[] PasswordValidationErrors { get; set; }

    /// <summary>
    /// Item1 is the score that drives the meter colour and width, Item2 the label shown in the bar;
    /// it stays (0, null) until the first non-empty password input.
    /// </summary>
    public (int, string) PasswordStrength { get; set; }

    /// <summary>
    /// Rendered as a MarkupString, so it is inserted as HTML; the handlers that fill it from server
    /// or exception text HTML-encode first and then turn newlines into &lt;br /&gt; tags. A new
    /// submit does not clear it, so a message stays until replaced.
    /// </summary>
    public string ValidationError { get; set; }

    /// <summary>
    /// The email and phone checks both run whichever UsernameType is selected, so the model's own
    /// rules decide how the field that is not shown is treated.
    /// </summary>
    public bool IsFormValid()
    {
        return (!AskForName || NewUser.IsValidFullName()) && NewUser.IsValidEmail() && NewUser.IsValidPhone() &&
               NewUser.IsValidPassword();
    }

    /// <summary>
    /// Stops OnSubmitClick from running twice while a submit is awaiting; its finally block resets
    /// it.
    /// </summary>
    public bool IsSubmitInProgress { get; set; } = false;

    /// <summary>
    /// Border classes start at "e-default", which differs from the empty class a blur sets on an
    /// empty field.
    /// </summary>
    protected override void OnInitialized()
    {
        if (string.IsNullOrEmpty(TenantCode))
        {
            throw new ArgumentNullException(nameof(TenantCode));
        }

        NewUser = new SignUpModel(TenantCode);
        BoxBorderCssFullName = "e-default";
        BoxBorderCssEmail = "e-default";
        BoxBorderCssPhone = "e-default";
        BoxBorderCssPassword = "e-default";
        // Enum.TryParse returns false for null, so a missing parameter simply leaves UsernameType
        // as the model set it.
        if (Enum.TryParse(DefaultEmailOrPhone, true, out UsernameType usernameType))
        {
            NewUser.UsernameType = usernameType;
        }

        IsSubmitInProgress = false;
    }

    /// <summary>
    /// Written to the password input's type attribute; TogglePasswordInputType flips it between
    /// "password" and "text".
    /// </summary>
    public string PasswordInputType { get; set; } = "password";

    /// <summary>
    /// Order matters: guard, spinner, captcha, model checks, command, then email and redirect. An
    /// exception at any await goes to the catch, and the finally block always stops the button.
    /// </summary>
    async Task OnSubmitClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs mouseEventArgs)
    {
        // Returns at once while a submit is still running, so repeated clicks do not send a second
        // command.
        if (IsSubmitInProgress)
        {
            return;
        }

        try
        {
            IsSubmitInProgress = true;
            // Starts the button spinner; the finally block stops it on every exit, including the
            // early return after a failed command.
            await SubmitButton!.StartAsync();
            // Calls the page's runCaptcha script with the action "submit" and gets back a token
            // string; a JavaScript failure throws and is shown through the catch block.
            var captcha = await JSRuntime.InvokeAsync<string>("runCaptcha", "submit");
            // An exception from Check ends the submit here, before the form is checked or any
            // command is sent.
            await CaptchaValidator.Check(captcha);

            // The form must pass the checks on the model (the full name when it is asked for,
            // email, phone and password) before the sign-up command is sent.
            if (IsFormValid())
            {
                // The second tuple item is the confirmation token on success, but it is used as
                // the error text on failure.
                var (success, confirmationToken) =
                    await UserCommands.SignUpAsync(new SignUpCommand(NewUser, NewUserInitialSetOfRoleIDs));
                if (!success)
                {
                    // Encoded, then given <br /> breaks because the message is rendered as markup.
                    // For example, "a<b" + newline + "c" becomes "a&lt;b<br />c". The return still
                    // runs the finally block.
                    ValidationError = WebUtility.HtmlEncode(confirmationToken).Replace(Environment.NewLine, "<br />");
                    return;
                }

                // The phone is the default username; a non-blank email replaces it, and only then
                // is a confirmation email sent.
                string userName = NewUser.Phone;
                if (!string.IsNullOrWhiteSpace(NewUser.Email))
                {
                    userName = NewUser.Email;
                    await ConfirmationEmailSender.Send(NewUser, confirmationToken, EmailConfiguration.Value.FromName,
                        EmailConfiguration.Value.FromEmail);
                }

                // The username is escaped for the query string, with null turned into an empty
                // string; forceLoad true makes the browser load the page afresh instead of routing
                // inside the app.
                NavigationManager.NavigateTo("SignUpCompleted?username=" + Uri.EscapeDataString(userName ?? string.Empty), true);
            }
            else
            {
                // StateHasChanged here and in the catch block redraws the message before the
                // finally block awaits the button calls.
                ValidationError = "Could not validate sign up.  Please check the entry and try again.";
                StateHasChanged();
            }
        }
        catch (Exception e)
        {
            // The exception text is encoded for the same raw-markup reason as the command's error
            // text.
            ValidationError = WebUtility.HtmlEncode(e.Message)?.Replace(Environment.NewLine, "<br />");
            StateHasChanged();
        }
        finally
        {
            // Reset before the button calls, so an exception from them still leaves the form able
            // to submit again.
            IsSubmitInProgress = false;
            await SubmitButton!.StopAsync();
            await SubmitButton!.EndProgressAsync();
        }
    }

    /// <summary>
    /// An empty field gets no border class instead of an error; otherwise the model's check picks
    /// success or error. The email, phone and password handlers below follow the same rule.
    /// </summary>
    void OnBlurNameInput(Microsoft.AspNetCore.Components.Web.FocusEventArgs focusEventArgs)
    {
        // is the entry empty?
        if (string.IsNullOrEmpty(NewUser.Name))
        {
            BoxBorderCssFullName = "";
            return;
        }

        BoxBorderCssFullName = NewUser.IsValidFullName() ? "e-success" : "e-error";
    }

    /// <summary>
    /// Reads NewUser.Email, which the binder has written from the field's change event.
    /// </summary>
    void OnBlurEmailInput(Microsoft.AspNetCore.Components.Web.FocusEventArgs focusEventArgs)
    {
        // is the entry empty?
        if (string.IsNullOrEmpty(NewUser.Email))
        {
            BoxBorderCssEmail = "";
            return;
        }

        BoxBorderCssEmail = NewUser.IsValidEmail() ? "e-success" : "e-error";
    }

    /// <summary>
    /// Runs only while the phone input is rendered, that is when UsernameType is Phone.
    /// </summary>
    void OnBlurPhoneInput(Microsoft.AspNetCore.Components.Web.FocusEventArgs focusEventArgs)
    {
        // is the entry empty?
        if (string.IsNullOrEmpty(NewUser.Phone))
        {
            BoxBorderCssPhone = "";
            return;
        }

        BoxBorderCssPhone = NewUser.IsValidPhone() ? "e-success" : "e-error";
    }

    /// <summary>
    /// The password reaches the model through OnChangePassword rather than a binder, so this sees
    /// the value stored by the last input event that has finished.
    /// </summary>
    void OnBlurPasswordInput(Microsoft.AspNetCore.Components.Web.FocusEventArgs focusEventArgs)
    {
        // is the entry empty?
        if (string.IsNullOrEmpty(NewUser.Password))
        {
            BoxBorderCssPassword = "";
            return;
        }

        BoxBorderCssPassword = NewUser.IsValidPassword() ? "e-success" : "e-error";
    }

    /// <summary>
    /// Only the input for the selected type is rendered, but the other field's value stays in the
    /// model.
    /// </summary>
    private void ToggleEmailOrPhone()
    {
        NewUser.UsernameType = NewUser.UsernameType == UsernameType.Email ? UsernameType.Phone : UsernameType.Email;
    }

    /// <summary>
    /// Clears the password border while typing, then updates the model, strength and error list;
    /// the render after the handler shows the meter and errors.
    /// </summary>
    private async Task OnChangePassword(ChangeEventArgs changeventArgs)
    {
        BoxBorderCssPassword = "";
        // Each input event starts its own call, so several delayed calls can be pending at once;
        // each stores the value from its own event when it resumes.
        await Task.Delay(200);
        // show the strength of the current password
        NewUser.Password = changeventArgs.Value?.ToString();
        // An empty password leaves the previous strength untouched, and the render hides the meter
        // because it only draws it for a non-empty password. A password failing the model's rules
        // gets score 0 with "Keep going..." instead of an evaluated strength.
        if (!StringFunctions.IsNullOrEmpty(NewUser.Password))
        {
            PasswordStrength = NewUser.IsValidPassword() ? NewUser.EvaluatePasswordStrength() : (0, "Keep going...");
        }

        // Recomputed on every input, empty included, so the error list follows the current text.
        PasswordValidationErrors = NewUser.GetPasswordValidationErrors();
    }

    public void TogglePasswordInputType()
    {
        PasswordInputType = PasswordInputType == "password" ? "text" : "password";
    }

    /// <summary>
    /// Scores 0–1 give the danger class, 2 warning, and 3–4 success; any other score falls back to
    /// danger.
    /// </summary>
    private string GetPasswordMeterBgColor()
    {
        return PasswordStrength.Item1 switch
        {
            0 or 1 => "bg-danger",
            2 => "bg-warning",
            3 or 4 => "bg-success",
            _ => "bg-danger"
        };
    }

    /// <summary>
    /// Width goes up in 20-point steps: score 0 gives 20%, 2 gives 60%, 4 gives 100%, so even the
    /// lowest score shows a bar.
    /// </summary>
    private string GetPasswordMeterWidth()
    {
        return $"{20 + (PasswordStrength.Item1 * 20)}%";
    }

    /// <summary>
    /// The first argument of each builder call is a sequence number that Blazor's diffing uses to
    /// match frames between renders. Each number must stay tied to one place in the code, so new
    /// content needs new numbers rather than shifted ones. Every Open call needs a matching Close
    /// in the same branch.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Fresh on every render; it pairs the password label's for with the input's id within one
        // render, but the id changes between renders.
        string containerID = Guid.NewGuid().ToString().Replace("-", "");
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "title", "sign_up");
        __builder.AddAttribute(2, "id", containerID);
        // NewUser is the EditForm model; the checks shown in the form come from the model's
        // methods called by the handlers.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(3);
        __builder.AddComponentParameter(4, "Model", NewUser);
        __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => __builder2 =>
        {
            __builder2.OpenElement(6, "div");
            __builder2.AddAttribute(7, "class", "align-content-center text-center");
            __builder2.OpenElement(8, "img");
            __builder2.AddAttribute(9, "src", LogoRelativeURL);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(10, "\n            ");
            __builder2.OpenElement(11, "h5");
            __builder2.AddAttribute(12, "class", "mt-3 mb-4");
            // AddContent writes the blurb as encoded text, unlike ValidationError, which is
            // inserted as markup.
            __builder2.AddContent(13, ValueToCustomerBlurb);
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(14, "\n\n        ");
            __builder2.OpenElement(15, "div");
            __builder2.AddAttribute(16, "class", "container");
            // The name row exists only when AskForName is true, matching the name check in
            // IsFormValid.
            if (AskForName)
            {
                __builder2.OpenElement(17, "div");
                __builder2.AddAttribute(18, "class", "form-row mb-2");
                __builder2.AddMarkupContent(19, "<div class=\"col-12\"><div class=\"line\"><label class=\"b3-textbox-label\" id=\"label_fullname\" for=\"fullname\">Full Name</label></div></div>\n\n                    ");
                __builder2.OpenElement(20, "div");
                __builder2.AddAttribute(21, "class", "mx-1 e-input-group b3-textbox " + (BoxBorderCssFullName));
                __builder2.OpenElement(22, "input");
                __builder2.AddAttribute(23, "id", "fullname");
                __builder2.AddAttribute(24, "type", "text");
                __builder2.AddAttribute(25, "class", "e-input");
                __builder2.AddAttribute(26, "tabindex", "1");
                __builder2.AddAttribute(27, "placeholder", "Enter First and Last Name");
                __builder2.AddAttribute(28, "onblur", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnBlurNameInput));
                // The value attribute, the onchange binder and SetUpdatesAttributeName together
                // form a two-way binding; the model is written when the browser fires change, not
                // on each keystroke.
                __builder2.AddAttribute(29, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(NewUser.Name));
                __builder2.AddAttribute(30, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => NewUser.Name = __value, NewUser.Name));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(31, "\n\n                    ");
                __builder2.OpenElement(32, "div");
                __builder2.OpenElement(33, "div");
                // The hint shows whenever the name is invalid; an empty name gets the fade-out
                // alert class and a non-empty invalid name the plain danger class.
                if (!NewUser.IsValidFullName())
                {
                    __builder2.OpenElement(34, "span");
                    __builder2.AddAttribute(35, "class", string.IsNullOrEmpty(NewUser.Name) ? "b3-alert-inline b3-alert-danger-fadeout" : "b3-alert-inline b3-alert-danger");
                    __builder2.AddContent(36, "Enter both first and last names");
                    __builder2.CloseElement();
                }
                __builder2.AddMarkupContent(37, "                            &nbsp;\n                        ");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            __builder2.OpenElement(38, "div");
            __builder2.AddAttribute(39, "class", "form-row mb-2");
            __builder2.OpenElement(40, "div");
            __builder2.AddAttribute(41, "class", "col-12");
            __builder2.OpenElement(42, "div");
            __builder2.AddAttribute(43, "class", "line");
            __builder2.OpenElement(44, "label");
            __builder2.AddAttribute(45, "class", "b3-textbox-label");
            // The enum renders as its name, so the label id, for and text read "label_Email",
            // "Email" and "Email", and the for matches the id of the input written below.
            __builder2.AddAttribute(46, "id", "label_" + NewUser.UsernameType.ToString());
            __builder2.AddAttribute(47, "for", NewUser.UsernameType);
            __builder2.AddContent(48, NewUser.UsernameType);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(49, "\n                        ");
            __builder2.OpenElement(50, "div");
            __builder2.AddAttribute(51, "class", "float-right");
            // The click handler sits on the wrapping div and catches the click from the inner
            // button, whose type of button keeps it from submitting the EditForm.
            __builder2.AddAttribute(52, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ToggleEmailOrPhone));
            __builder2.OpenElement(53, "button");
            __builder2.AddAttribute(54, "type", "button");
            __builder2.AddAttribute(55, "class", "btn btn-link b3-link-button-under-textbox");
            __builder2.AddContent(56, "Use ");
            __builder2.AddContent(57, ToggleText);
            __builder2.AddContent(58, " Instead");
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            // Only one username input exists at a time, so tabindex 2 always points at the visible
            // one.
            if (NewUser.UsernameType == UsernameType.Email)
            {
                __builder2.OpenElement(59, "div");
                __builder2.AddAttribute(60, "class", "mx-1 e-input-group b3-textbox " + (BoxBorderCssEmail));
                __builder2.OpenElement(61, "input");
                __builder2.AddAttribute(62, "id", UsernameType.Email);
                __builder2.AddAttribute(63, "type", "email");
                __builder2.AddAttribute(64, "class", "e-input");
                __builder2.AddAttribute(65, "tabindex", "2");
                __builder2.AddAttribute(66, "placeholder", "Enter Email");
                __builder2.AddAttribute(67, "onblur", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnBlurEmailInput));
                __builder2.AddAttribute(68, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(NewUser.Email));
                __builder2.AddAttribute(69, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => NewUser.Email = __value, NewUser.Email));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            else
            {
                __builder2.OpenElement(70, "div");
                __builder2.AddAttribute(71, "class", "mx-1 e-input-group b3-textbox " + (BoxBorderCssPhone));
                __builder2.OpenElement(72, "input");
                __builder2.AddAttribute(73, "id", UsernameType.Phone);
                __builder2.AddAttribute(74, "type", "tel");
                __builder2.AddAttribute(75, "class", "e-input");
                __builder2.AddAttribute(76, "tabindex", "2");
                __builder2.AddAttribute(77, "placeholder", "Enter Mobile Phone (SMS rates apply) ");
                __builder2.AddAttribute(78, "onblur", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnBlurPhoneInput));
                __builder2.AddAttribute(79, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(NewUser.Phone));
                __builder2.AddAttribute(80, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => NewUser.Phone = __value, NewUser.Phone));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            __builder2.OpenElement(81, "div");
            __builder2.OpenElement(82, "div");
            // Only the check for the selected type decides whether the hint appears; while that
            // field is empty, the fade-out class is used.
            if ((!NewUser.IsValidEmail() && NewUser.UsernameType == UsernameType.Email) || (!NewUser.IsValidPhone() && NewUser.UsernameType == UsernameType.Phone))
            {
                __builder2.OpenElement(83, "span");
                __builder2.AddAttribute(84, "class", string.IsNullOrEmpty(NewUser.UsernameType == UsernameType.Email ? NewUser.Email : NewUser.Phone) ? "b3-alert-inline b3-alert-danger-fadeout" : "b3-alert-inline b3-alert-danger");
                __builder2.AddContent(85, "Enter a valid ");
                __builder2.AddContent(86, NewUser.UsernameType);
                __builder2.CloseElement();
            }
            __builder2.AddMarkupContent(87, "                        &nbsp;\n                    ");
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(88, "\n\n\n            ");
            __builder2.OpenElement(89, "div");
            __builder2.AddAttribute(90, "class", "form-row mb-3");
            __builder2.OpenElement(91, "div");
            __builder2.AddAttribute(92, "class", "col-12");
            __builder2.OpenElement(93, "div");
            __builder2.AddAttribute(94, "class", "line");
            __builder2.OpenElement(95, "label");
            __builder2.AddAttribute(96, "class", "b3-textbox-label");
            __builder2.AddAttribute(97, "id", "label_fullname");
            // Ties the label to the password input through the per-render containerID.
            __builder2.AddAttribute(98, "for", ("password_" + containerID));
            __builder2.AddContent(99, "Password");
            __builder2.CloseElement();
            // The link shows the action that clicking will take: "Hide" while the text is visible,
            // "Show" while it is masked.
            if (PasswordInputType == "text")
            {
                __builder2.OpenElement(100, "div");
                __builder2.AddAttribute(101, "class", "float-right");
                __builder2.AddAttribute(102, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, TogglePasswordInputType));
                __builder2.AddMarkupContent(103, "<i class=\" fa fa-eye-slash fa-xs\" aria-hidden=\"true\"></i>\n                                ");
                __builder2.AddMarkupContent(104, "<button type=\"button\" class=\"btn btn-link b3-link-button-under-textbox\">Hide</button>");
                __builder2.CloseElement();
            }
            else
            {
                __builder2.OpenElement(105, "div");
                __builder2.AddAttribute(106, "class", "float-right");
                __builder2.AddAttribute(107, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, TogglePasswordInputType));
                __builder2.AddMarkupContent(108, "<i class=\" fa fa-eye fa-xs\" aria-hidden=\"true\"></i>\n                                ");
                __builder2.AddMarkupContent(109, "<button type=\"button\" class=\"btn btn-link b3-link-button-under-textbox\">Show</button>");
                __builder2.CloseElement();
            }
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(110, "\n                ");
            __builder2.OpenElement(111, "div");
            __builder2.AddAttribute(112, "class", "mx-1 e-input-group b3-textbox " + (BoxBorderCssPassword));
            // The input has no value attribute, so re-renders never write the password back into
            // the browser; the typed text reaches the model only through oninput.
            __builder2.OpenElement(113, "input");
            __builder2.AddAttribute(114, "id", "password_" + containerID);
            __builder2.AddAttribute(115, "class", "e-input");
            // Fires on every keystroke, unlike the change binders on the other inputs.
            __builder2.AddAttribute(116, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangePassword));
            __builder2.AddAttribute(117, "onblur", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnBlurPasswordInput));
            __builder2.AddAttribute(118, "type", PasswordInputType);
            __builder2.AddAttribute(119, "tabindex", "3");
            __builder2.AddAttribute(120, "placeholder", "Enter Password");
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(121, "\n                ");
            __builder2.OpenElement(122, "div");
            __builder2.AddAttribute(123, "class", "col-12 py-1");
            __builder2.OpenElement(124, "div");
            __builder2.AddAttribute(125, "class", "progress h-50");
            // The meter is drawn only when the model holds a non-empty password.
            if (!string.IsNullOrEmpty(NewUser.Password))
            {
                __builder2.OpenElement(126, "div");
                __builder2.AddAttribute(127, "class", "progress-bar " + (GetPasswordMeterBgColor()));
                __builder2.AddAttribute(128, "role", "progressbar");
                __builder2.AddAttribute(129, "aria-valuenow", PasswordStrength.Item1);
                __builder2.AddAttribute(130, "style", "width:" + (GetPasswordMeterWidth()));
                __builder2.AddAttribute(131, "aria-valuemin", "0");
                // The aria range 0–4 matches the scores that GetPasswordMeterBgColor and
                // GetPasswordMeterWidth map to distinct colours and widths.
                __builder2.AddAttribute(132, "aria-valuemax", "4");
                __builder2.OpenElement(133, "div");
                __builder2.AddAttribute(134, "style", "z-index:100");
                __builder2.AddContent(135, PasswordStrength.Item2);
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(136, "\n                ");
            __builder2.OpenElement(137, "div");
            // Each error renders as its own danger line; null or empty renders an empty div.
            if (PasswordValidationErrors != null && PasswordValidationErrors.Any())
            {
                foreach (string error in PasswordValidationErrors)
                {
                    __builder2.OpenElement(138, "div");
                    __builder2.AddAttribute(139, "class", "b3-alert-inline b3-alert-danger");
                    __builder2.AddContent(140, error);
                    __builder2.CloseElement();
                }
            }
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(141, "\n            ");
            __builder2.OpenElement(142, "div");
            __builder2.AddAttribute(143, "class", "form-group row");
            __builder2.AddMarkupContent(144, "<div class=\"col-sm-6 mt-2\"><a class=\"btn btn-link b3-link-button-secondary\" href=\"/Login\">Sign in instead</a></div>\n                ");
            __builder2.OpenElement(145, "div");
            __builder2.AddAttribute(146, "class", "col-sm-6");
            __builder2.OpenComponent<Syncfusion.Blazor.SplitButtons.SfProgressButton>(147);
            // A very long Duration keeps the progress running until the finally block in
            // OnSubmitClick stops it.
            __builder2.AddComponentParameter(148, "Duration", (double)999999);
            __builder2.AddComponentParameter(149, "Content", "Sign up");
            __builder2.AddComponentParameter(150, "IsPrimary", true);
            // Adds SignUpButtonAttributes as extra attributes on the button.
            __builder2.AddMultipleAttributes(151, SignUpButtonAttributes);
            __builder2.AddComponentParameter(152, "CssClass", "float-right px-4");
            __builder2.AddComponentParameter(153, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnSubmitClick));
            __builder2.AddAttribute(154, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<Syncfusion.Blazor.SplitButtons.ProgressButtonSpinSettings>(155);
                __builder3.AddComponentParameter(156, "Position", Syncfusion.Blazor.SplitButtons.SpinPosition.Right);
                __builder3.CloseComponent();
            }));
            // Stores the rendered button so OnSubmitClick can start and stop its progress.
            __builder2.AddComponentReferenceCapture(157, (__value) => { SubmitButton = (Syncfusion.Blazor.SplitButtons.SfProgressButton)__value; });
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(158, "\n            ");
            __builder2.OpenElement(159, "div");
            __builder2.OpenElement(160, "input");
            __builder2.AddAttribute(161, "type", "hidden");
            // Two-way binding of a hidden field to the model, using the same binder pattern as the
            // visible inputs.
            __builder2.AddAttribute(162, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(NewUser.GoogleCaptchaToken));
            __builder2.AddAttribute(163, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => NewUser.GoogleCaptchaToken = __value, NewUser.GoogleCaptchaToken));
            __builder2.SetUpdatesAttributeName("value");
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(164, "\n            ");
            __builder2.OpenElement(165, "div");
            __builder2.AddAttribute(166, "class", "form-group row");
            __builder2.OpenElement(167, "div");
            __builder2.AddAttribute(168, "class", "col-sm-12 w-100");
            // Whitespace-only messages are not shown.
            if (!string.IsNullOrWhiteSpace(ValidationError))
            {
                __builder2.OpenElement(169, "div");
                __builder2.AddAttribute(170, "class", "b3-alert-area b3-alert-danger text-left");
                // Inserted without encoding, which is why each place that sets ValidationError
                // encodes any text it did not write itself.
                __builder2.AddContent(171, (Microsoft.AspNetCore.Components.MarkupString)(ValidationError));
                __builder2.CloseElement();
            }
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(172, "\n");
        // This style block is added after the form container on every render.
        __builder.AddMarkupContent(173, "<style>\n    .float-right {\n        float: right;\n    }\n\n    .e-btn-sb-icons {\n        font-family: 'button-icons';\n        line-height: 1;\n        font-style: normal;\n        font-weight: normal;\n        font-variant: normal;\n        text-transform: none;\n        -webkit-font-smoothing: antialiased;\n        -moz-osx-font-smoothing: grayscale;\n    }\n\n    .e-play-icon::before {\n        content: '\\e701';\n        font-size: 12px;\n    }\n\n    .e-bigger .e-play-icon::before {\n        font-size: 14px;\n    }\n</style>");
    }

    /// <summary>
    /// tabindex 4 puts the button after the name, username and password fields (1–3); the id gives
    /// it a fixed hook of "submit-button".
    /// </summary>
    public Dictionary<string, object> SignUpButtonAttributes { get; set; } = new()
        { { "tabindex", "4" }, { "id", "submit-button" } };

    /// <summary>
    /// Returns the slashed eye while the password shows as text, and the plain eye while it is
    /// masked.
    /// </summary>
    private string GetPasswordIcon()
    {
        return PasswordInputType == "text" ? "fa fa-eye-slash" : "fa fa-eye";
    }
}
