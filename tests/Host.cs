/*
 * Builds the shared fixture: a log recorder that keeps every formatted message, and a reCAPTCHA
 * server started once per process on a free loopback port. HostedTest registers the library's
 * components and in-memory identity, catalog and bus, then seeds tenant ACME with roles and two
 * users. The instances are kept in fields and registered in the container, so tests read Identity,
 * Catalog, Bus and Log.Lines directly after driving components. HeldIdentity wraps the identity's
 * user commands so a test can hold or fail one call by name.
 */
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RecaptchaStandIn;
using TELTATRO.Common.Logging;
using TELTATRO.Common.Tenancy;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.Client.Admin.Model;
using TELTATRO.Identity.UI.BlazorComponents.Configuration;
using TELTATRO.Identity.UI.BlazorComponents.Extensions;
using TELTATRO.Messaging.Core.ServiceBus;
using TELTATRO.Messaging.Core.Workflow;

namespace Tests;

/// <summary>Records what is logged, so a test can read what a service wrote.</summary>
public sealed class LogRecorder : ILoggerProvider
{
    /// <summary>
    /// Shared by every logger this provider creates; writes lock the list because services may log
    /// from other threads.
    /// </summary>
    public List<string> Lines { get; } = [];

    /// <summary>
    /// The category is ignored, so all categories land in one list.
    /// </summary>
    public ILogger CreateLogger(string categoryName) => new Logger(this);

    public void Dispose() { }

    private sealed class Logger(LogRecorder owner) : ILogger
    {
        /// <summary>
        /// No scopes, and every level is enabled, so debug messages are recorded as well.
        /// </summary>
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            // Only the formatted message is kept, without level, category or event ID.
            lock (owner.Lines) owner.Lines.Add(formatter(state, exception));
        }
    }
}

/// <summary>The reCAPTCHA stand-in served on a free port of this machine, with the site key "site" and the secret "secret".</summary>
public static class CaptchaServer
{
    /// <summary>
    /// Lazy, so the server starts on first use and is shared by all test classes in the process.
    /// Port 0 lets the OS pick a free port, which app.Urls reports after start.
    /// </summary>
    private static readonly Lazy<string> _verifyUrl = new(() =>
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        // Keeps the server's own logging out of the test output.
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.MapRecaptchaStandIn("site", "secret");
        // Blocks until started because the lazy factory is synchronous; nothing in the shown code
        // stops the app, so it runs until the process ends.
        app.StartAsync().GetAwaiter().GetResult();
        return app.Urls.First() + RecaptchaStandInExtensions.VerifyPath;
    });

    public static string VerifyUrl => _verifyUrl.Value;
}

/// <summary>
/// A bUnit context filled as the example host fills its container: the library's registration,
/// the stand-ins of stubs/ and tenant ACME with Ann (user name AnnArcher1, signed in) and Bob.
/// </summary>
public abstract class HostedTest : BunitContext
{
    /// <summary>
    /// Initialized before the constructor body, so the container's logging and the services built
    /// by hand can both write to it.
    /// </summary>
    protected readonly LogRecorder Log = new();
    protected readonly InMemoryIdentityService Identity;
    protected readonly InMemoryTenantCatalog Catalog;
    protected readonly InMemoryServiceBusPublisherFactory<Saga> Bus;
    protected readonly string AnnID;
    protected readonly string BobID;

    /// <summary>
    /// Applies to every derived test, giving WaitForAssertion room for asynchronous work such as
    /// the captcha HTTP call.
    /// </summary>
    static HostedTest() => DefaultWaitTimeout = TimeSpan.FromSeconds(10);

    protected HostedTest(string tenantCode = "ACME")
    {
        // A separate factory feeds the same recorder for the services created by hand here,
        // outside the container.
        var loggers = LoggerFactory.Create(b => b.AddProvider(Log));
        Services.AddLogging(b => b.AddProvider(Log));
        // The tenant code parameter lets ErrorPathTests try an empty one; the from name and
        // address reappear in the sign-up test's saga email.
        Services.Configure<IdentityUIBlickConfiguration>(c =>
        {
            c.TenantCode = tenantCode;
            c.ShowRoleRightsPage = true;
            c.GoogleCaptchaSiteKey = "site";
            c.GoogleCaptchaSecretKey = "secret";
            c.EmailFromName = "ACME Sign-up";
            c.EmailFromEmail = "signup@acme.test";
        });
        // Registered directly so captcha checks go to the local server's verify URL with matching
        // keys.
        Services.AddSingleton(new GoogleCaptchaConfiguration { CaptchaSitekey = "site", CaptchaSecretKey = "secret", VerifyUrl = CaptchaServer.VerifyUrl });
        Services.AddB3IdentityUIComponents();

        Identity = new InMemoryIdentityService(loggers.CreateLogger<InMemoryIdentityService>());
        Catalog = new InMemoryTenantCatalog(loggers.CreateLogger<InMemoryTenantCatalog>());
        Bus = new InMemoryServiceBusPublisherFactory<Saga>(loggers.CreateLogger<InMemoryServiceBusPublisherFactory<Saga>>());
        // One identity instance backs every identity interface, so what a component changes is
        // what a test reads back; a derived test overrides one interface by registering again.
        Services.AddSingleton(Identity);
        Services.AddSingleton<IIdentityUserCommands>(Identity);
        Services.AddSingleton<IIdentityUserQueries>(Identity);
        Services.AddSingleton<IIdentityTenantCommands>(Identity);
        Services.AddSingleton<IIdentityRoleQueries>(Identity);
        Services.AddSingleton(Catalog);
        Services.AddSingleton<ITenantCatalog>(Catalog);
        Services.AddSingleton<IServiceBusPublisherFactory<Saga>>(Bus);
        Services.AddSingleton<IErrorLogger>(new ErrorLogger(loggers.CreateLogger<ErrorLogger>()));

        // ACME is added to the catalog and registered with identity. User admin contains view and
        // edit, which is the composite RoleRights shows.
        Catalog.Add("ACME");
        Identity.RegisterTenant("ACME", null).Wait();
        Identity.AddRole("app.users.view");
        Identity.AddRole("app.users.edit");
        Identity.AddRole("User admin", "app.users.view", "app.users.edit");
        Identity.AddRole("member");
        AnnID = AddUser("AnnArcher1", "ann@acme.test", "Ann", "Archer");
        BobID = AddUser("bob@acme.test", "bob@acme.test", "Bob", "Baker");
        // Ann is signed in by user name, with a sub claim holding her ID; the change-password
        // tests check their effect on AnnID.
        AddAuthorization().SetAuthorized("AnnArcher1").SetClaims(new System.Security.Claims.Claim("sub", AnnID));
    }

    protected string AddUser(string userName, string email, string first, string last)
    {
        // Blocks on each task because a constructor cannot await. Each user gets password
        // Secret123, which refusal tests expect to stay unchanged, and joins ACME.
        var id = Identity.AddUser(new() { UserName = userName, Email = email, FirstName = first, LastName = last, Enabled = true }).Result.NewUser!.ID;
        Identity.ChangePassword(id, "Secret123").Wait();
        Identity.AddUserToTenant(id, "ACME").Wait();
        return id;
    }
}

/// <summary>The identity stand-in's user commands, each call first awaiting <c>before(its name)</c>, so that a test can hold or fail one.</summary>
public sealed class HeldIdentity(InMemoryIdentityService inner, Func<string, Task> before) : IIdentityUserCommands
{
    /// <summary>
    /// Each method awaits before with its own name, then forwards. A faulted before task skips the
    /// inner call, and a pending one holds it.
    /// </summary>
    public async Task<(bool Success, UserRecord? NewUser)> AddUser(UserRecord user) { await before(nameof(AddUser)); return await inner.AddUser(user); }
    public async Task<IReadOnlyList<string>> ChangePassword(string userID, string? password) { await before(nameof(ChangePassword)); return await inner.ChangePassword(userID, password); }
    public async Task DeleteUser(string userID) { await before(nameof(DeleteUser)); await inner.DeleteUser(userID); }
    public async Task<(bool Success, string Error)> AddUserRole(string userID, string roleName) { await before(nameof(AddUserRole)); return await inner.AddUserRole(userID, roleName); }
    public async Task<(bool Success, string Error)> AddUserToTenant(string userID, string? tenantCode) { await before(nameof(AddUserToTenant)); return await inner.AddUserToTenant(userID, tenantCode); }
    public async Task UpdateUser(UserRecord user) { await before(nameof(UpdateUser)); await inner.UpdateUser(user); }
    public async Task SetEmail(string userID, string? email) { await before(nameof(SetEmail)); await inner.SetEmail(userID, email); }
    public async Task UpdateUserProfile(string userID, UserProfileUpdate update) { await before(nameof(UpdateUserProfile)); await inner.UpdateUserProfile(userID, update); }
}
