using Example.Components;
using RecaptchaStandIn;
using SignInStandIn;
using TELTATRO.Common.Logging;
using TELTATRO.Common.Tenancy;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.UI.BlazorComponents.Configuration;
using TELTATRO.Identity.UI.BlazorComponents.Extensions;
using TELTATRO.Identity.UI.BlazorComponents.Pages;
using TELTATRO.Messaging.Core.ServiceBus;

var builder = WebApplication.CreateBuilder(args);
// The library's and the framework's scripts are served from the build output, in any environment.
builder.WebHost.UseStaticWebAssets();
var blickSection = builder.Configuration.GetSection(IdentityUIBlickConfiguration.SectionName);
var blick = blickSection.Get<IdentityUIBlickConfiguration>()!;

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.Configure<IdentityUIBlickConfiguration>(blickSection);
// Registered before the library's registration, which keeps it: the captcha is checked by the
// reCAPTCHA stand-in on this host.
builder.Services.AddSingleton(new GoogleCaptchaConfiguration
{
    CaptchaSecretKey = blick.GoogleCaptchaSecretKey,
    CaptchaSitekey = blick.GoogleCaptchaSiteKey,
    VerifyUrl = builder.Configuration["RecaptchaStandIn:VerifyUrl"]!
});
builder.Services.AddB3IdentityUIComponents();

// The stand-ins of stubs/ play the identity server, the tenant catalog, the error log and the bus.
builder.Services.AddSingleton<InMemoryIdentityService>();
builder.Services.AddSingleton<IIdentityUserCommands>(sp => sp.GetRequiredService<InMemoryIdentityService>());
builder.Services.AddSingleton<IIdentityUserQueries>(sp => sp.GetRequiredService<InMemoryIdentityService>());
builder.Services.AddSingleton<IIdentityTenantCommands>(sp => sp.GetRequiredService<InMemoryIdentityService>());
builder.Services.AddSingleton<IIdentityRoleQueries>(sp => sp.GetRequiredService<InMemoryIdentityService>());
builder.Services.AddSingleton<InMemoryTenantCatalog>();
builder.Services.AddSingleton<ITenantCatalog>(sp => sp.GetRequiredService<InMemoryTenantCatalog>());
builder.Services.AddSingleton<IErrorLogger, ErrorLogger>();
builder.Services.AddSingleton(typeof(IServiceBusPublisherFactory<>), typeof(InMemoryServiceBusPublisherFactory<>));

builder.Services.AddHttpContextAccessor();
builder.Services.AddSignInStandIn(builder.Configuration["SignedInUser"]!);
builder.Services.AddAuthorization(o => o.AddPolicy("IdentityUI.UsersPage", p => p.RequireAuthenticatedUser()));
builder.Services.AddCascadingAuthenticationState();

var app = builder.Build();
await Seed(app.Services);

app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapSignInStandIn();
app.MapRecaptchaStandIn(blick.GoogleCaptchaSiteKey, blick.GoogleCaptchaSecretKey);
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(RoleRights).Assembly);
app.Run();

// Tenant ACME with two users, three rights and two composite roles that hold them.
static async Task Seed(IServiceProvider services)
{
    var identity = services.GetRequiredService<InMemoryIdentityService>();
    var catalog = services.GetRequiredService<InMemoryTenantCatalog>();
    catalog.Add("ACME");
    await identity.RegisterTenant("ACME", null);
    // A tenant of the catalog that was never registered with identity: a tenant created under it fails.
    catalog.Add("LEGACY");
    identity.AddRole("app.users.view");
    identity.AddRole("app.users.edit");
    identity.AddRole("app.reports.view");
    identity.AddRole("User admin", "app.users.view", "app.users.edit");
    identity.AddRole("Reporter", "app.users.view", "app.reports.view");
    identity.AddRole("member");
    foreach (var (userName, email, first, last, password, role) in new[]
             {
                 ("AnnArcher1", "ann@acme.test", "Ann", "Archer", "Secret123", "User admin"),
                 ("bob@acme.test", "bob@acme.test", "Bob", "Baker", "Secret456", "Reporter")
             })
    {
        var (_, user) = await identity.AddUser(new() { UserName = userName, Email = email, FirstName = first, LastName = last, Enabled = true });
        await identity.ChangePassword(user!.ID, password);
        await identity.AddUserRole(user.ID, role);
        await identity.AddUserToTenant(user.ID, "ACME");
    }
}
