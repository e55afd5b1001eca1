/*
 * Checks the failure and empty states of the identity UI components. Each test renders a component
 * in the HostedTest container, which seeds tenant ACME with Ann signed in and Bob. The container's
 * role queries or user commands are replaced by failing or limited ones, registered after the base
 * constructor so the later registration is the one resolved. Tests then drive the markup through
 * bUnit events and check two things: the message shown, and that the identity service, the bus or
 * the log show nothing changed.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Admin;
using TELTATRO.Identity.UI.BlazorComponents.EndUser;
using TELTATRO.Identity.UI.BlazorComponents.Models;
using TELTATRO.Identity.UI.BlazorComponents.Pages;
using TELTATRO.Tenancy.UI.Components;

namespace Tests;

/// <summary>The failure paths and states that the components rest on.</summary>
public class ErrorPathTests : HostedTest
{
    /// <summary>
    /// Lets a test build a second, independent context with another tenant code, since HostedTest
    /// is abstract; each one is disposed by its using block.
    /// </summary>
    private sealed class Host(string tenantCode) : HostedTest(tenantCode);

    /// <summary>Role queries of a provider that cannot report what a role contains, or that fails.</summary>
    private sealed class PlainRoleQueries(Func<IdentityRole[]> roles) : IIdentityRoleQueries
    {
        /// <summary>
        /// Calls the delegate on each request, so a test can return fixed roles or throw. It
        /// implements only IIdentityRoleQueries, never the composite-contents query.
        /// </summary>
        public Task<IdentityRole[]> GetRoles() => Task.FromResult(roles());
    }

    [Fact]
    public void RoleRightsNamesAMissingTenantAndAnEmptyOrUnsupportedProvider()
    {
        // The empty code reaches IdentityUIBlickConfiguration.TenantCode through the HostedTest
        // constructor, and the markup must then name the missing tenant.
        using (var noTenant = new Host(""))
            Assert.Contains("has not configured a tenant", noTenant.Render<RoleRights>().Markup);

        using (var noComposite = new Host("ACME"))
        {
            // A fresh identity service with a single role that contains no others, registered over
            // the seeded queries; with no composite role to show, the empty reason is
            // no-roles-with-rights.
            var plain = new InMemoryIdentityService(NullLogger<InMemoryIdentityService>.Instance);
            plain.AddRole("app.users.view");
            noComposite.Services.AddSingleton<IIdentityRoleQueries>(plain);
            Assert.Equal("no-roles-with-rights", noComposite.Render<RoleRights>().Find("#role-rights-empty").GetAttribute("data-empty-reason"));
        }

        // Back on the outer context: a role flagged Composite, from queries that cannot list its
        // contents, must yield provider-unsupported rather than the no-roles reason.
        Services.AddSingleton<IIdentityRoleQueries>(new PlainRoleQueries(() => [new IdentityRole { ID = "1", Name = "Admin", Composite = true }]));
        Assert.Equal("provider-unsupported", Render<RoleRights>().Find("#role-rights-empty").GetAttribute("data-empty-reason"));
    }

    /// <summary>The identity stand-in's role queries, failing while Fail is set.</summary>
    private sealed class FlakyRoleQueries(InMemoryIdentityService identity) : IIdentityCompositeRoleQueries
    {
        /// <summary>
        /// Starts true so the first render's read fails; the test clears it before retrying.
        /// </summary>
        public bool Fail { get; set; } = true;
        /// <summary>
        /// The throw sits inside a non-async expression, so the exception reaches the caller at the
        /// call itself rather than through a faulted task.
        /// </summary>
        public Task<IdentityRole[]> GetRoles() => Fail ? throw new HttpRequestException("identity did not answer") : identity.GetRoles();
        /// <summary>
        /// Composite contents always delegate, so only the role list can fail.
        /// </summary>
        public Task<IDictionary<string, IdentityRole[]>> GetCompositeRoleContents(string[] roleIDs) => identity.GetCompositeRoleContents(roleIDs);
    }

    [Fact]
    public void RoleRightsShowsAFailedReadAndLoadsAgainOnRetry()
    {
        // Wraps the seeded identity, which already holds User admin over view and edit.
        var queries = new FlakyRoleQueries(Identity);
        Services.AddSingleton<IIdentityRoleQueries>(queries);
        var cut = Render<RoleRights>();
        // The failed read shows the error block, and the exception's message must reach the log
        // recorder.
        Assert.NotNull(cut.Find("#role-rights-error"));
        Assert.Contains(Log.Lines, l => l.Contains("identity did not answer"));

        // After Fail is cleared, the retry button must reload and render the same single User
        // admin column as the success case in FeatureTests.
        queries.Fail = false;
        cut.Find("#role-rights-retry").Click();
        Assert.Equal(["Area", "User admin"], cut.FindAll("th").Select(h => h.TextContent));
    }

    [Fact]
    public void TenantListShowsWhatIdentityRefused()
    {
        // LEGACY is in the tenant catalog but never registered with identity, so identity refuses
        // both using it as a parent and deactivating it.
        Catalog.Add("LEGACY");
        TenantCreatedArgs? created = null;
        var cut = Render<IdentityTenantList>(p => p.Add(c => c.TenantCreated, a => created = a));

        cut.Find("#new-tenant-code").Change("OLD-EU");
        cut.Find("#new-tenant-parent").Change("LEGACY");
        cut.Find("#create-tenant").Click();

        Assert.Equal("The parent tenant LEGACY is not registered.", cut.Find(".error-message-block").TextContent);
        // TenantCreated must not fire when identity refuses the creation.
        Assert.Null(created);
        cut.Find("tr[data-tenant='LEGACY'] button.deactivate").Click();
        Assert.Equal("The tenant LEGACY is not registered.", cut.Find(".error-message-block").TextContent);
    }

    [Fact]
    public async Task EditUserDialogRefusesBlankNamesAndKeepsAFailedSaveOpen()
    {
        var closed = false;
        var cut = Render<EditUserDialog>(p => p.Add(c => c.Closed, _ => closed = true));
        // ShowDialog runs through InvokeAsync so it executes on the renderer's dispatcher.
        await cut.InvokeAsync(() => cut.Instance.ShowDialog(new UserRecord { ID = BobID, Email = "bob@acme.test", FirstName = "Bob", LastName = "Baker" }));
        // A single space counts as blank, like the empty last name. Both messages appear in field
        // order, and the stored first name stays Bob.
        cut.Find("#firstName").Change(" ");
        cut.Find("#lastName").Change("");
        cut.Find("form").Submit();
        Assert.Equal(["Enter a first name.", "Enter a last name."], cut.FindAll(".validation-message").Select(m => m.TextContent));
        Assert.Equal("Bob", (await Identity.GetUser(BobID)).FirstName);

        // An ID the identity service does not know makes the save fail; the dialog must stay open
        // with the alert, and Closed must not fire.
        await cut.InvokeAsync(() => cut.Instance.ShowDialog(new UserRecord { ID = "gone", Email = "gone@acme.test", FirstName = "Gus", LastName = "Gone" }));
        cut.Find("form").Submit();
        Assert.Equal("gone@acme.test could not be saved. Nothing was changed.", cut.Find(".alert-danger").TextContent);
        Assert.NotNull(cut.Find(".e-dialog"));
        Assert.False(closed);
    }

    [Fact]
    public async Task SetPasswordDialogReportsARefusalAndShowsAFailure()
    {
        (DialogResult result, UserRecord userRecord, IEnumerable<string>? errors)? closed = null;
        var bob = new UserRecord { ID = BobID, UserName = "bob@acme.test", Email = "bob@acme.test" };
        var cut = Render<SetPasswordDialog>(p => p.Add(c => c.UserRecord, bob).Add(c => c.Closed, r => closed = r));
        // Rendering inside the same dispatcher call makes the opened dialog's inputs findable.
        await cut.InvokeAsync(() => { cut.Instance.ShowDialog(); cut.Render(); });
        // Identity refuses a password equal to the user name; the dialog reports this through
        // Closed as Failure with identity's message list.
        cut.Find("#PasswordEntry-NewPassword").Input("bob@acme.test");
        cut.Find("#submitButton").Click();
        Assert.Equal(DialogResult.Failure, closed!.Value.result);
        Assert.Equal(["Invalid password: must not be equal to the username."], closed.Value.errors);

        // Re-rendered with an unknown user ID, the failure instead shows as an inline alert and
        // the dialog stays open.
        cut.Render(p => p.Add(c => c.UserRecord, new UserRecord { ID = "gone", Email = "gone@acme.test" }));
        await cut.InvokeAsync(() => { cut.Instance.ShowDialog(); cut.Render(); });
        cut.Find("#PasswordEntry-NewPassword").Input("Secret999");
        cut.Find("#submitButton").Click();
        Assert.Equal("No user with the ID gone.", cut.Find(".alert-danger").TextContent);
        Assert.NotNull(cut.Find(".e-dialog"));
    }

    /// <summary>
    /// Three refusals: a token the captcha server rejects, an address Bob already uses, and a weak
    /// password. Each must show its message and create nothing.
    /// </summary>
    [Theory]
    [InlineData("standin:other-site:submit:1", "carla@acme.test", "Tr0ub4dour&3xyz", "The captcha check failed (invalid-input-response)")]
    [InlineData("standin:site:submit:1", "bob@acme.test", "Tr0ub4dour&3xyz", "Could not create the user account.")]
    [InlineData("standin:site:submit:1", "carla@acme.test", "weak", "Could not validate sign up.")]
    public void SignUpShowsWhyNothingWasCreated(string captchaToken, string email, string password, string message)
    {
        // bUnit's JS interop answers the component's runCaptcha("submit") call with the given
        // token.
        JSInterop.Setup<string>("runCaptcha", "submit").SetResult(captchaToken);
        var cut = Render<SignupComponent>(p => p.Add(c => c.TenantCode, "ACME").Add(c => c.AskForName, true));

        FeatureTests.FillSignUp(cut, "Carla Cruz", email, password);

        // The submit awaits the captcha check and identity asynchronously, hence the wait;
        // StartsWith allows text after the message.
        cut.WaitForAssertion(() => Assert.StartsWith(message, cut.Find(".b3-alert-area").TextContent));
        // No Carla account in any case, including the one with Bob's address, and nothing
        // published to the bus.
        Assert.Null(Identity.FindUserID("carla@acme.test"));
        Assert.Empty(Bus.Published);
    }

    [Fact]
    public void ChangePasswordShowsAMismatchAndTheIdentityRefusal()
    {
        var cut = Render<ChangePasswordComponent>();
        // Mismatched new and confirmation values must raise the form's validation message.
        cut.Find("#ChangePasswordComponent-NewPassword").Change("AnnArcher1");
        cut.Find("#ChangePasswordComponent-ConfirmPassword").Change("AnnArcher2");
        cut.Find("#submit-button").Click();
        cut.WaitForAssertion(() => Assert.Contains("do not match", cut.Find(".validation-message").TextContent));

        // Once they match, the value equals Ann's user name, so identity refuses it. The alert
        // shows identity's message, her password stays Secret123, and no success toast appears.
        cut.Find("#ChangePasswordComponent-ConfirmPassword").Change("AnnArcher1");
        cut.Find("#submit-button").Click();

        cut.WaitForAssertion(() => Assert.Contains("Invalid password: must not be equal to the username.",
            cut.FindAll(".b3-alert-danger").Select(e => e.TextContent)));
        Assert.Equal("Secret123", Identity.PasswordOf(AnnID));
        Assert.Empty(cut.FindAll(".e-toast"));
    }

    [Fact]
    public void ChangePasswordIgnoresClicksWhileTheChangeIsAwaited()
    {
        // The held ChangePassword task keeps the first submit pending until release completes;
        // every other command passes straight through.
        var release = new TaskCompletionSource();
        var calls = 0;
        // Registered after the base constructor, so it overrides the container's
        // IIdentityUserCommands.
        Services.AddSingleton<IIdentityUserCommands>(new HeldIdentity(Identity, name =>
        {
            if (name != "ChangePassword") return Task.CompletedTask;
            calls++;
            return release.Task;
        }));
        var cut = Render<ChangePasswordComponent>();
        cut.Find("#ChangePasswordComponent-NewPassword").Change("Tr0ub4dour&3xyz");
        cut.Find("#ChangePasswordComponent-ConfirmPassword").Change("Tr0ub4dour&3xyz");

        // Three clicks while the first is pending give one call, and the button reports aria-busy
        // true.
        for (var i = 0; i < 3; i++) cut.Find("#submit-button").Click();
        Assert.Equal((1, "true"), (calls, cut.Find("#submit-button").GetAttribute("aria-busy")));

        // Completing the held task lets the change reach identity and the button leave the busy
        // state.
        release.SetResult();
        cut.WaitForAssertion(() => Assert.Equal("false", cut.Find("#submit-button").GetAttribute("aria-busy")));
        Assert.Equal("Tr0ub4dour&3xyz", Identity.PasswordOf(AnnID));
    }
}
