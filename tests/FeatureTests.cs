/*
 * Drives each feature of the identity UI library once through its rendered component or registered
 * service, on the container HostedTest builds. Each effect is checked where it lands: in the
 * identity service, the bus, the navigation manager or the log recorder. Sign-up tests share
 * RenderSignUp and FillSignUp, which ErrorPathTests also calls, and answer the captcha JS call
 * through bUnit interop. Dialog tests open the dialog through InvokeAsync and watch its Closed or
 * Confirmed callback. The registration test builds two plain service collections to compare the
 * options-based and argument-based AddB3IdentityUIComponents calls.
 */
using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using TELTATRO.Common.Logging;
using TELTATRO.Common.Tenancy;
using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Admin;
using TELTATRO.Identity.UI.BlazorComponents.Commands;
using TELTATRO.Identity.UI.BlazorComponents.Configuration;
using TELTATRO.Identity.UI.BlazorComponents.EndUser;
using TELTATRO.Identity.UI.BlazorComponents.Events;
using TELTATRO.Identity.UI.BlazorComponents.Extensions;
using TELTATRO.Identity.UI.BlazorComponents.Helpers;
using TELTATRO.Identity.UI.BlazorComponents.Models;
using TELTATRO.Identity.UI.BlazorComponents.Pages;
using TELTATRO.Identity.UI.BlazorComponents.Services;
using TELTATRO.Identity.UI.BlazorComponents.Validators;
using TELTATRO.Messaging.Core.ServiceBus;
using TELTATRO.Messaging.Core.Workflow;
using TELTATRO.Messaging.Core.Workflow.Parameters;
using TELTATRO.UI.Core.Model;

namespace Tests;

/// <summary>One short test a feature, through the components and services as the example joins them.</summary>
public class FeatureTests : HostedTest
{
    /// <summary>
    /// Sets the runCaptcha("submit") answer to the token, then renders for tenant ACME. Every
    /// account created gets the member role through NewUserInitialSetOfRoleIDs.
    /// </summary>
    private IRenderedComponent<SignupComponent> RenderSignUp(bool askForName, string token = "standin:site:submit:1")
    {
        JSInterop.Setup<string>("runCaptcha", "submit").SetResult(token);
        return Render<SignupComponent>(p => p
            .Add(c => c.TenantCode, "ACME")
            .Add(c => c.AskForName, askForName)
            .Add(c => c.NewUserInitialSetOfRoleIDs, ["member"]));
    }

    /// <summary>
    /// The name is skipped when null, for forms rendered without the name field. The password gets
    /// an Input event, and the wait confirms the bound model holds it before the click, so submit
    /// does not run ahead of the binding.
    /// </summary>
    internal static void FillSignUp(IRenderedComponent<SignupComponent> cut, string? name, string email, string password)
    {
        if (name != null) cut.Find("#fullname").Change(name);
        cut.Find("input[type=email]").Change(email);
        cut.Find("input[placeholder='Enter Password']").Input(password);
        cut.WaitForAssertion(() => Assert.Equal(password, cut.Instance.NewUser.Password));
        cut.Find("#submit-button").Click();
    }

    [Fact]
    public void SignUpCreatesTheAccountAndQueuesTheConfirmationMail()
    {
        var cut = RenderSignUp(askForName: true);
        FillSignUp(cut, "Carla Cruz", "carla@acme.test", "Tr0ub4dour&3xyz");

        // The completion page carries the user name URL-encoded, with @ as %40.
        cut.WaitForAssertion(() => Assert.EndsWith("/SignUpCompleted?username=carla%40acme.test", Services.GetRequiredService<NavigationManager>().Uri));
        var carla = Identity.FindUserID("carla@acme.test")!;
        Assert.Equal("Tr0ub4dour&3xyz", Identity.PasswordOf(carla));
        Assert.Equal(["member"], Identity.RolesOf(carla));
        Assert.Contains("carla@acme.test", Identity.UsersOf("ACME"));
        var saga = Assert.Single(Bus.Published).Message;
        var email = Assert.IsType<SendEmailTask>(saga.Tasks[1]).Parameters;
        Assert.Equal(("Carla Cruz", "carla@acme.test", "signup@acme.test"), (email.ToName, email.ToAddress, email.FromAddress));
    }

    [Fact]
    public void SignUpWithoutTheNameFieldCreatesTheAccount()
    {
        // Without the name field the account is still created, and no alert area renders.
        var cut = RenderSignUp(askForName: false);
        FillSignUp(cut, null, "dora@acme.test", "Tr0ub4dour&3xyz");

        cut.WaitForAssertion(() => Assert.NotNull(Identity.FindUserID("dora@acme.test")));
        Assert.Empty(cut.FindAll(".b3-alert-area"));
    }

    [Fact]
    public void CompletedPageNamesTheAddress()
    {
        var cut = Render<SignUpCompletedComponent>(p => p.Add(c => c.Email, "carla@acme.test"));

        // The address passed as Email must appear in the sent-to text.
        Assert.Contains("sent to carla@acme.test", cut.Find("div.my-4").TextContent);
    }

    [Fact]
    public void LoginSendsToTheSignInEndpointWithTheReturnAddress()
    {
        // LoginComponent navigates as it renders, with the return address URL-encoded as the
        // redirectUri query value.
        var navigation = Services.GetRequiredService<NavigationManager>();
        Render<LoginComponent>(p => p.Add(c => c.RedirectURL, "/profile"));
        Assert.Equal("http://localhost/Login?redirectUri=%2Fprofile", navigation.Uri);

        // A return address with its own query string must survive as one value, so it is parsed
        // back instead of compared as text.
        Render<LoginComponent>(p => p.Add(c => c.RedirectURL, "/register?event=1&step=2"));
        Assert.Equal("/register?event=1&step=2", QueryHelpers.ParseQuery(new Uri(navigation.Uri).Query)["redirectUri"]);
    }

    [Fact]
    public void ChangePasswordChangesTheSignedInUsersPassword()
    {
        var cut = Render<ChangePasswordComponent>();
        // The strength meter follows Input events; the later Change events set the bound values
        // the submit uses.
        cut.Find("#ChangePasswordComponent-NewPassword").Input("Tr0ub4dour&3xyz");
        Assert.Contains("Strong", cut.Find(".progress-bar").TextContent);
        cut.Find("#ChangePasswordComponent-NewPassword").Change("Tr0ub4dour&3xyz");
        cut.Find("#ChangePasswordComponent-ConfirmPassword").Change("Tr0ub4dour&3xyz");
        cut.Find("#submit-button").Click();

        // Both the stored password and the success toast arrive asynchronously, hence the waits.
        cut.WaitForAssertion(() => Assert.Equal("Tr0ub4dour&3xyz", Identity.PasswordOf(AnnID)));
        cut.WaitForAssertion(() => Assert.Contains("Password has changed successfully", cut.Find(".e-toast").TextContent));
    }

    [Fact]
    public void ProfileShowsAndSavesTheSignedInUser()
    {
        UserProfileModel? saved = null;
        // ProfileUpdated hands back the saved model; waiting on the user name field covers the
        // profile's asynchronous load.
        var cut = RenderProfile(p => saved = p);
        cut.WaitForAssertion(() => Assert.Equal("AnnArcher1", cut.Find("#username").GetAttribute("value")));

        cut.Find("#email").Change("annie@acme.test");
        cut.Find("#color").Change("#ff0000");
        cut.Find("form").Submit();

        cut.WaitForAssertion(() => Assert.NotNull(saved));
        var ann = Identity.GetUser(AnnID).Result;
        // The colour is stored as the user_color attribute, whose single value is checked.
        Assert.Equal(("annie@acme.test", "#ff0000"), (ann.Email, ann.Attributes!["user_color"].Single()));
    }

    [Fact]
    public void SendVerificationEmailMailsTheTitleAndBodyToTheProfileAddress()
    {
        var cut = RenderProfile(_ => { });
        // The link only exists once the profile has loaded, so the click itself is retried inside
        // WaitForAssertion.
        cut.WaitForAssertion(() => cut.Find("button.btn-link").Click());

        cut.WaitForAssertion(() => Assert.Contains("Verification email sent", cut.Markup));
        // The email sender's log line carries the profile address with the title and body set in
        // RenderProfile.
        Assert.Contains("Email: ann@acme.test, subject: Confirm your email, message: <p>Please confirm.</p>", Log.Lines);
    }

    /// <summary>
    /// Supplies the tenant and the confirmation email title and body that the verification test
    /// expects in the log.
    /// </summary>
    private IRenderedComponent<UserProfileComponent> RenderProfile(Action<UserProfileModel> profileUpdated) =>
        Render<UserProfileComponent>(p => p
            .Add(c => c.TenantCode, "ACME")
            .Add(c => c.EmailAddressEditConfirmationEmailTitle, "Confirm your email")
            .Add(c => c.EmailAddressEditConfirmationEmailBody, "<p>Please confirm.</p>")
            .Add(c => c.ProfileUpdated, profileUpdated));

    [Fact]
    public void RegisteringHandsTheRecordToTheHost()
    {
        // The identity is built with "name" as its name claim type, so the user name the component
        // reads from the HTTP context resolves to AnnArcher1.
        Services.AddSingleton<IHttpContextAccessor>(new HttpContextAccessor
        {
            HttpContext = new DefaultHttpContext { User = new ClaimsPrincipal(new ClaimsIdentity([new Claim("name", "AnnArcher1")], "test", "name", "role")) }
        });
        RecordSubmitEventArgs? submitted = null;
        var cut = Render<RegisterComponent>(p => p
            .Add(c => c.Events, [new SelectListItem { ID = "run", Text = "Fun Run" }, new SelectListItem { ID = "bake", Text = "Bake Sale" }])
            .Add(c => c.RecordSubmitted, a => submitted = a));

        // The first list item selects Fun Run. FriendlyID joins the user name and the event text,
        // and the _id field mirrors the record ID.
        cut.FindAll("li.e-list-item")[0].Click();
        cut.Find("form").Submit();

        Assert.Equal("AnnArcher1 @ Fun Run", submitted!.Data["FriendlyID"]);
        Assert.Equal(submitted.ID, submitted.Data["_id"]);
    }

    [Fact]
    public async Task EditUserDialogSavesTheNames()
    {
        (DialogResult, UserRecord)? closed = null;
        var cut = Render<EditUserDialog>(p => p.Add(c => c.Closed, r => closed = r));
        var bob = (await Identity.GetUserListForTenant("ACME")).Single(u => u.ID == BobID);
        await cut.InvokeAsync(() => cut.Instance.ShowDialog(bob));

        // The padded name must be saved trimmed; success closes the dialog and reports Success.
        cut.Find("#firstName").Change(" Robert ");
        cut.Find("form").Submit();

        Assert.Equal("Robert", (await Identity.GetUser(BobID)).FirstName);
        Assert.Equal(DialogResult.Success, closed!.Value.Item1);
        Assert.Empty(cut.FindAll(".e-dialog"));
    }

    [Fact]
    public async Task SetPasswordDialogSetsThePassword()
    {
        (DialogResult result, UserRecord userRecord, IEnumerable<string>? errors)? closed = null;
        // Bob's record comes from the tenant user list, and the new password is entered through an
        // Input event.
        var bob = (await Identity.GetUserListForTenant("ACME")).Single(u => u.ID == BobID);
        var cut = Render<SetPasswordDialog>(p => p.Add(c => c.UserRecord, bob).Add(c => c.Closed, r => closed = r));
        await cut.InvokeAsync(() => { cut.Instance.ShowDialog(); cut.Render(); });

        cut.Find("#PasswordEntry-NewPassword").Input("BobNew789");
        cut.Find("#submitButton").Click();

        Assert.Equal("BobNew789", Identity.PasswordOf(BobID));
        Assert.Equal(DialogResult.Success, closed!.Value.result);
    }

    [Fact]
    public async Task DeleteConfirmationNamesTheUserAndReportsTheConfirmation()
    {
        var confirmed = false;
        // The dialog text puts the display name first with the friendly ID in parentheses;
        // confirming fires Confirmed and closes the dialog.
        var cut = Render<DeleteConfirmationDialog>(p => p
            .Add(c => c.RecordFriendlyIDFunc, () => "bob@acme.test")
            .Add(c => c.RecordDisplayNameFunc, () => "Bob Baker")
            .Add(c => c.Confirmed, _ => confirmed = true));
        await cut.InvokeAsync(() => { cut.Instance.ShowDialog(); cut.Render(); });

        Assert.StartsWith("Bob Baker (bob@acme.test) is removed", cut.Find(".e-dlg-content").TextContent.Trim());
        cut.Find(".delete-confirmation__confirm").Click();

        Assert.True(confirmed);
        Assert.Empty(cut.FindAll(".e-dialog"));
    }

    [Fact]
    public void TenantsFollowTheCatalogInIdentity()
    {
        // Creating ACME-EU under ACME registers it in identity and gives it the same users as
        // ACME; deactivating removes the registration.
        var cut = Render<IdentityTenantList>();
        cut.Find("#new-tenant-code").Change("ACME-EU");
        cut.Find("#new-tenant-parent").Change("ACME");
        cut.Find("#create-tenant").Click();

        Assert.True(Identity.IsRegistered("ACME-EU"));
        Assert.Equal(Identity.UsersOf("ACME"), Identity.UsersOf("ACME-EU"));

        cut.Find("tr[data-tenant='ACME-EU'] button.deactivate").Click();
        Assert.False(Identity.IsRegistered("ACME-EU"));
    }

    [Fact]
    public void RoleRightsShowsTheVerbsOfEachCompositeRole()
    {
        // The seeded User admin role, over app.users.view and app.users.edit, becomes one column,
        // and its verbs are joined with a middle dot in the Users row.
        var cut = Render<RoleRights>();

        Assert.Equal(["Area", "User admin"], cut.FindAll("th").Select(h => h.TextContent));
        Assert.Equal(["Users", "View · Edit"], cut.FindAll("tbody td").Select(d => d.TextContent));
    }

    [Fact]
    public void BothRegistrationsProvideWhatTheComponentsInject()
    {
        // configured uses the parameterless call, so settings come from
        // IdentityUIBlickConfiguration options, with the error logger and bus registered
        // beforehand. given passes bus, configuration and logger as arguments.
        var configured = new ServiceCollection().AddLogging();
        configured.AddSingleton(Identity).AddSingleton<TELTATRO.Identity.Client.Admin.IIdentityUserCommands>(Identity);
        configured.AddSingleton<IErrorLogger>(new ErrorLogger(Microsoft.Extensions.Logging.Abstractions.NullLogger<ErrorLogger>.Instance));
        configured.AddSingleton<IServiceBusPublisherFactory<Saga>>(Bus);
        configured.Configure<IdentityUIBlickConfiguration>(c => { c.EmailFromName = "ACME"; c.GoogleCaptchaSiteKey = "site"; });
        configured.AddB3IdentityUIComponents();

        var given = new ServiceCollection().AddLogging();
        given.AddSingleton(Identity).AddSingleton<TELTATRO.Identity.Client.Admin.IIdentityUserCommands>(Identity);
        given.AddB3IdentityUIComponents(Bus, new IdentityUIConfiguration { GoogleCaptchaSiteKey = "site" }, new ErrorLogger(Microsoft.Extensions.Logging.Abstractions.NullLogger<ErrorLogger>.Instance));

        var configuredProvider = configured.BuildServiceProvider();
        // Both containers must resolve each listed service and carry the site key into
        // GoogleCaptchaConfiguration; only the options container is checked for the email from
        // name.
        foreach (var provider in new[] { configuredProvider, given.BuildServiceProvider() })
        {
            foreach (var type in new[] { typeof(IUserCommands), typeof(IConfirmationEmailSender), typeof(ICaptchaValidator),
                                         typeof(IEmailValidator), typeof(ISmtpMailboxEmailValidator), typeof(IEmailSender) })
                Assert.NotNull(provider.GetRequiredService(type));
            Assert.Equal("site", provider.GetRequiredService<GoogleCaptchaConfiguration>().CaptchaSitekey);
        }
        Assert.Equal("ACME", configuredProvider.GetRequiredService<IOptions<EmailConfiguration>>().Value.FromName);
    }

    [Fact]
    public async Task TheRegisteredValidatorsCheckAddressesPasswordsAndCaptchas()
    {
        Assert.True(Services.GetRequiredService<IEmailValidator>().IsValid("ann@acme.test").isValid);
        // The mailbox validator must reject ann@acme while the plain one accepts a full address.
        Assert.False(Services.GetRequiredService<ISmtpMailboxEmailValidator>().IsValid("ann@acme").isValid);
        // "Password" lacks only a digit, so exactly one message comes back.
        Assert.Equal(["Use a digit."], new BasicPasswordValidator().IsValid("Password").messages);
        // Evaluate returns a score and a label; this passphrase must score 4, Very strong.
        Assert.Equal((4, "Very strong"), new PasswordStrengthEvaluator().Evaluate("correct horse battery staple 9!"));
        // Check must complete without throwing for this token from the local captcha server.
        await Services.GetRequiredService<ICaptchaValidator>().Check("standin:site:submit:1");
    }

    [Fact]
    public async Task HelpersAHostCalls()
    {
        // Exclude matches names without regard to case here: "staff" removes Staff and keeps
        // Admin.
        Assert.Equal(["Admin"], RoleFilter.Exclude([new IdentityRole { Name = "Admin" }, new IdentityRole { Name = "Staff" }], "staff").Select(r => r.Name));
        // The rule puts the second tenant's code first and joins it to the first with a colon.
        Assert.Equal("ACME:EU", TenantCodeRuleBuilder.BuildTenantCodeRule(new Tenant { Code = "EU" }, new Tenant { Code = "ACME" }));
        Assert.StartsWith("ann@acme.test already had an account", UsersScreenMessages.Restored("ann@acme.test", "Reporter"));
        // EmailSender writes each mail to its logger, as the recorded line shows.
        await new EmailSender(Services.GetRequiredService<Microsoft.Extensions.Logging.ILogger<EmailSender>>()).SendEmailAsync("ann@acme.test", "Hi", "<p>Hello</p>");
        Assert.Contains("Email: ann@acme.test, subject: Hi, message: <p>Hello</p>", Log.Lines);
    }
}
