/*
 * Pins down the rules behind role-rights tables, role filtering, tenant code rules, sign-up input
 * checks, email, password and captcha validation, the sign-up command and the confirmation mail
 * saga. Each test builds its own objects, so tests share no state. The sign-up tests run
 * UserCommands over a fresh in-memory identity service. That service must already hold tenant ACME
 * and role member, and the tests read it back after each call to see what was stored or left
 * behind.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TELTATRO.Common.Logging;
using TELTATRO.Common.Tenancy;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Commands;
using TELTATRO.Identity.UI.BlazorComponents.Configuration;
using TELTATRO.Identity.UI.BlazorComponents.Helpers;
using TELTATRO.Identity.UI.BlazorComponents.Models;
using TELTATRO.Identity.UI.BlazorComponents.Services;
using TELTATRO.Identity.UI.BlazorComponents.Validators;
using TELTATRO.Messaging.Core.ServiceBus;
using TELTATRO.Messaging.Core.Workflow;

namespace Tests;

/// <summary>The rules that the components and services rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Uses the name as both ID and Name so assertions can compare by name; composite marks the
    /// roles that become table columns and picker entries.
    /// </summary>
    private static IdentityRole Role(string name, bool composite = false) => new() { ID = name, Name = name, Composite = composite };

    /// <summary>
    /// Titles are trimmed and inner spaces collapsed. A clash, checked case-insensitively, gets "
    /// 2" appended, and that result is checked again: "A", "A", "A 2" gives "A 2" for the second,
    /// so the third "A 2" becomes "A 2 3". An empty name and "Column width" fall back to "Role n",
    /// with n the 1-based position.
    /// </summary>
    [Theory]
    [InlineData(new[] { "Sales*", "Sales" }, new[] { "Sales", "Sales 2" })]
    [InlineData(new[] { "Admin", "admin" }, new[] { "Admin", "admin 2" })]
    [InlineData(new[] { "A", "A", "A 2" }, new[] { "A", "A 2", "A 2 3" })]
    [InlineData(new[] { "", "Column width", "  Team   lead  " }, new[] { "Role 1", "Role 2", "Team lead" })]
    public void ColumnTitlesAreShapedAndNeverClash(string[] roleNames, string[] titles) =>
        Assert.Equal(titles, RoleRightsTable.ColumnTitles(roleNames));

    [Fact]
    public void RoleRightsTableParsesRightsAndBuildsRowsAndColumns()
    {
        // Only well-formed lowercase names of the form app.area.right make rows; "App.Bad.view",
        // "app.nothing" and "app..view" add none, and "reset.password" reads as "Reset password".
        IdentityRole[] roles =
        [
            Role("app.users.view"), Role("app.users.edit"), Role("app.users.reset.password"), Role("app.users.approve"),
            Role("app.reports.view"), Role("App.Bad.view"), Role("app.nothing"), Role("app..view"),
            Role("Viewer", true), Role("Admin", true), Role("Empty", true)
        ];
        var contents = new Dictionary<string, IdentityRole[]>
        {
            ["Viewer"] = [Role("app.users.view")],
            ["Admin"] = [Role("app.users.reset.password"), Role("app.users.edit"), Role("app.users.approve"), Role("app.users.view")],
        };

        var table = RoleRightsTable.Build(roles, contents);

        // Columns are the composite roles sorted by name, including Empty, which has no contents
        // entry.
        Assert.Equal(["Admin", "Empty", "Viewer"], table.Columns);
        Assert.Equal(["Reports", "Users"], table.Rows.Select(r => r[RoleRightsTable.AreaKey]));
        // Admin's rights come out in a fixed order, View, Edit, Approve, Reset password, not in
        // the order its contents list them.
        Assert.Equal("View · Edit · Approve · Reset password", table.Rows[1]["Admin"]);
        // Rows[1] is Users and Rows[0] is Reports, per the sorted row order; a column with no
        // right in that area shows an empty string.
        Assert.Equal(("", "View", ""), ((string)table.Rows[1]["Empty"]!, (string)table.Rows[1]["Viewer"]!, (string)table.Rows[0]["Viewer"]!));
    }

    [Fact]
    public void RoleRightsTableNamesTheApplicationOnlyWhenThereAreTwo()
    {
        // With two application prefixes, app and crm, each area label carries its application as
        // "app: Users".
        var table = RoleRightsTable.Build([Role("app.users.view"), Role("crm.users.view"), Role("All", true)],
            new Dictionary<string, IdentityRole[]> { ["All"] = [Role("crm.users.view")] });

        Assert.Equal(["app: Users", "crm: Users"], table.Rows.Select(r => r[RoleRightsTable.AreaKey]));
        Assert.Equal(["", "View"], table.Rows.Select(r => r["All"]));
        // A null contents map must not throw; with no composite role there are no columns.
        Assert.Empty(RoleRightsTable.Build([Role("app.users.view")], null!).Columns);
    }

    [Fact]
    public void RoleFilterExcludesByNameAndPicksCompositeRoles()
    {
        IdentityRole[] roles = [Role("Admin"), Role("Staff", true), Role("Guest"), Role("Owner", true)];

        // Exclude takes a comma-separated list, ignores case and blanks between commas, and turns
        // a null role list into an empty result.
        Assert.Empty(RoleFilter.Exclude(null, "Admin"));
        Assert.Equal(roles, RoleFilter.Exclude(roles, " , ,"));
        Assert.Equal(["Staff", "Owner"], RoleFilter.Exclude(roles, "admin, GUEST").Select(r => r.Name));

        var (picked, compositeOnly) = RoleFilter.ForPicker(roles, true);
        Assert.Equal(["Staff", "Owner"], picked.Select(r => r.Name));
        Assert.True(compositeOnly);
        var (all, notCompositeOnly) = RoleFilter.ForPicker(roles, false);
        Assert.Equal(roles, all);
        Assert.False(notCompositeOnly);
        // Asking for composite roles when none exist reports IsCompositeOnly false rather than an
        // empty composite list.
        Assert.False(RoleFilter.ForPicker([Role("Admin")], true).IsCompositeOnly);
        Assert.Empty(RoleFilter.ForPicker(null, true).Roles);
    }

    /// <summary>
    /// With a parent the rule is "parent:code"; without one, any subtenant gives "code:*", and the
    /// subtenant codes themselves never appear; an empty or null list gives the bare code.
    /// </summary>
    [Theory]
    [InlineData("ACME", new[] { "EU" }, "ACME:EU")]
    [InlineData(null, new[] { "EU-NORTH" }, "EU:*")]
    [InlineData(null, new string[0], "EU")]
    [InlineData(null, null, "EU")]
    public void TenantCodeRuleFollowsParentThenSubtenants(string? parent, string[]? subtenants, string rule) =>
        Assert.Equal(rule, TenantCodeRuleBuilder.BuildTenantCodeRule(
            new Tenant { Code = "EU", SubtenantCodes = subtenants }, parent == null ? null : new Tenant { Code = parent }));

    /// <summary>
    /// A valid full name is two words of at least two letters each, joined by one space; a single
    /// space doubled fails.
    /// </summary>
    [Theory]
    [InlineData("Al Bo", true)]
    [InlineData("A Bob", false)]
    [InlineData("Alice", false)]
    [InlineData("Al  Bo", false)]
    [InlineData(null, false)]
    public void FullNameNeedsTwoNamesOfTwoLetters(string? name, bool valid) =>
        Assert.Equal(valid, new SignUpModel("ACME") { Name = name }.IsValidFullName());

    [Fact]
    public void SignUpChecksOnlyTheUsernameTypeInUse()
    {
        // FirstName is the first word and LastName the last, so "de" is dropped; the default
        // username type checks only the email.
        var model = new SignUpModel("ACME") { Name = "Carla de Cruz", Email = "not-an-email", Phone = "123" };
        Assert.Equal(("Carla", "Cruz"), (model.FirstName, model.LastName));
        Assert.Equal((false, true), (model.IsValidEmail(), model.IsValidPhone()));

        // Switching to Phone makes the email check pass whatever it holds and puts the phone under
        // the rule; the command then uses the phone as Username.
        model.UsernameType = UsernameType.Phone;
        Assert.Equal((true, false), (model.IsValidEmail(), model.IsValidPhone()));
        model.Phone = "5551234";
        Assert.True(model.IsValidPhone());
        Assert.Equal("5551234", new SignUpCommand(model, []).Username);
    }

    [Theory]
    [InlineData(" ann@acme.test ", true)]
    [InlineData("", false)]
    [InlineData("ann@acme", false)]
    [InlineData("Ann <ann@acme.test>", false)]
    [InlineData("ann.acme.test", false)]
    public void EmailFormIsChecked(string email, bool valid)
    {
        // The message is empty exactly when the address is valid; outer spaces are accepted, but a
        // display-name form or a domain without a dot is not.
        var (isValid, message) = new BasicEmailValidator().IsValid(email);
        Assert.Equal(valid, isValid);
        Assert.Equal(valid, message.Length == 0);
    }

    [Fact]
    public void MailServerCheckRefusesABadFormAndADomainWithoutMailServer()
    {
        // The format is checked before any mail server lookup; the reserved .invalid domain has no
        // mail server, so it is refused.
        Assert.Contains("not a valid email address", new SmtpMailboxEmailValidator().IsValid("ann@acme").validationMessage);
        Assert.False(new SmtpMailboxEmailValidator().IsValid("ann@no-such-domain.invalid").isValid);
    }

    [Theory]
    [InlineData(null, 4)]
    [InlineData("Short1A", 1)]
    [InlineData("ALLUPPER1", 1)]
    [InlineData("alllower1", 1)]
    [InlineData("NoDigitsHere", 1)]
    [InlineData("Good1Password", 0)]
    public void PasswordRulesGiveOneMessageEachBrokenRule(string? password, int broken)
    {
        // Null breaks four rules at once; each other case breaks one, whether length, uppercase,
        // lowercase or digit, and yields one message per broken rule.
        var (valid, messages) = new BasicPasswordValidator().IsValid(password!);
        Assert.Equal((broken == 0, broken), (valid, messages.Length));
    }

    [Fact]
    public void PasswordStrengthRunsFromVeryWeakToVeryStrong()
    {
        // Both null and a plain dictionary word score 0.
        Assert.Equal((0, "Very weak"), new PasswordStrengthEvaluator().Evaluate(null));
        Assert.Equal((0, "Very weak"), new PasswordStrengthEvaluator().Evaluate("password"));
    }

    [Theory]
    [InlineData("secret", "", "did not run")]
    [InlineData("secret", "standin:other:submit:1", "invalid-input-response")]
    [InlineData("wrong", "standin:site:submit:1", "invalid-input-secret")]
    public async Task CaptchaCheckThrowsAReadableMessage(string secret, string token, string message)
    {
        // The validator posts to CaptchaServer.VerifyUrl, and each failure must surface as an
        // exception whose message names the cause: no token, a token for another site, or a wrong
        // secret.
        var validator = new CaptchaValidator(new GoogleCaptchaConfiguration { CaptchaSecretKey = secret, VerifyUrl = CaptchaServer.VerifyUrl });
        Assert.Contains(message, (await Assert.ThrowsAnyAsync<Exception>(() => validator.Check(token))).Message);
    }

    private static (UserCommands, InMemoryIdentityService) SignUpCommands()
    {
        // The tenant is registered synchronously so the commands can see it before the first
        // sign-up.
        var identity = new InMemoryIdentityService(NullLogger<InMemoryIdentityService>.Instance);
        identity.RegisterTenant("ACME", null).Wait();
        identity.AddRole("member");
        return (new UserCommands(identity, new ErrorLogger(NullLogger<ErrorLogger>.Instance)), identity);
    }

    /// <summary>
    /// The default password differs from the email, so only tests that pass one see the
    /// password-equals-username refusal.
    /// </summary>
    private static SignUpCommand Command(string email, string password = "Secret123", string tenant = "ACME", params string[] roles) =>
        new(new SignUpModel(tenant) { Name = "Carla Cruz", Email = email, Password = password }, roles);

    [Fact]
    public async Task SignUpCreatesTheUserWithPasswordRolesAndTenant()
    {
        var (commands, identity) = SignUpCommands();
        var (success, feedback) = await commands.SignUpAsync(Command("carla@acme.test", roles: "member"));

        Assert.True(success);
        // On success the feedback is the new user's ID, the same ID the service finds by email.
        Assert.Equal((feedback, "Secret123", "member"), (identity.FindUserID("carla@acme.test"), identity.PasswordOf(feedback), identity.RolesOf(feedback).Single()));
        Assert.Equal(["carla@acme.test"], identity.UsersOf("ACME"));
    }

    [Fact]
    public async Task SignUpReportsEachRefusal()
    {
        var (commands, identity) = SignUpCommands();
        await commands.SignUpAsync(Command("carla@acme.test"));

        // A duplicate email gets a generic refusal, while password, role and tenant refusals name
        // their cause.
        Assert.Equal((false, "Could not create the user account."), await commands.SignUpAsync(Command("carla@acme.test")));
        Assert.Equal((false, "Invalid password: must not be equal to the username."), await commands.SignUpAsync(Command("dora@acme.test", "dora@acme.test")));
        Assert.Null(identity.FindUserID("dora@acme.test"));
        Assert.Equal((false, "No role admin."), await commands.SignUpAsync(Command("eve@acme.test", roles: "admin")));
        Assert.Equal((false, "The tenant NONE is not registered."), await commands.SignUpAsync(Command("fay@acme.test", tenant: "NONE")));
        // Refused sign-ups leave no user behind.
        Assert.Equal((null, null), (identity.FindUserID("eve@acme.test"), identity.FindUserID("fay@acme.test")));
        // A null command throws rather than returning a refusal.
        await Assert.ThrowsAsync<ArgumentNullException>(() => commands.SignUpAsync(null!));
    }

    [Fact]
    public async Task SignUpWrapsAFailureOfTheIdentityService()
    {
        var (_, identity) = SignUpCommands();
        var log = new LogRecorder();
        // HeldIdentity runs the hook for each call by name, and this hook throws on every call.
        var commands = new UserCommands(new HeldIdentity(identity, _ => throw Down), new ErrorLogger(new LoggerFactory([log]).CreateLogger<ErrorLogger>()));

        // ThrowsAsync needs exactly Exception, so the service error must come back wrapped, with
        // the first name and the inner message, and also logged.
        var error = await Assert.ThrowsAsync<Exception>(() => commands.SignUpAsync(Command("carla@acme.test")));
        Assert.Contains("Could not create the user: Carla.", error.Message);
        Assert.Contains("Error: identity did not answer", error.Message);
        Assert.Contains(log.Lines, l => l.Contains("identity did not answer"));

        // Failing only at the tenant step still leaves no user under that email.
        var failingLater = new UserCommands(new HeldIdentity(identity, name => name == "AddUserToTenant" ? throw Down : Task.CompletedTask),
            new ErrorLogger(NullLogger<ErrorLogger>.Instance));
        await Assert.ThrowsAsync<Exception>(() => failingLater.SignUpAsync(Command("carla@acme.test")));
        Assert.Null(identity.FindUserID("carla@acme.test"));
    }

    [Fact]
    public async Task ConfirmationMailIsASagaThatBuildsTheDocumentThenMailsIt()
    {
        var bus = new InMemoryServiceBusPublisherFactory<Saga>(NullLogger<InMemoryServiceBusPublisherFactory<Saga>>.Instance);
        var user = new SignUpModel("ACME") { Name = "Carla Cruz", Email = "carla@acme.test" };

        await new DefaultConfirmationEmailSender(bus).Send(user, "id-1", "ACME", "signup@acme.test");

        // One saga is published with two tasks: first the document built from the
        // ConfirmationEmail template, then the mail that sends that template to the user.
        var saga = Assert.Single(bus.Published).Message;
        var document = Assert.IsType<BuildDocumentTask>(saga.Tasks[0]);
        var mail = Assert.IsType<SendEmailTask>(saga.Tasks[1]).Parameters;
        Assert.Equal(("ConfirmationEmail", "Html", "id-1", "Carla"), (document.TemplateName, document.OutputFileFormat, document.Parameters["UserID"], document.Parameters["FirstName"]));
        Assert.Equal(("ConfirmationEmail", "carla@acme.test", "ACME", "ACME"), (mail.DocumentTemplateName, mail.ToAddress, mail.FromName, mail.TenantCode));
        // The published saga must carry NextTaskIndex 1.
        Assert.Equal(1, saga.NextTaskIndex);
    }

    /// <summary>
    /// A new exception is made on each read, so each throw is a separate instance carrying the same
    /// message the tests search for.
    /// </summary>
    private static Exception Down => new HttpRequestException("identity did not answer");
}
