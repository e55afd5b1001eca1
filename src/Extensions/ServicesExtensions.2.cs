using TELTATRO.Common.Logging;
using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.UI.BlazorComponents.Commands;
using TELTATRO.Identity.UI.BlazorComponents.Configuration;
using TELTATRO.Identity.UI.BlazorComponents.Validators;
using TELTATRO.Messaging.Core.ServiceBus;
using TELTATRO.Messaging.Core.Workflow;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace TELTATRO.Identity.UI.BlazorComponents.Extensions;

/// <summary>
/// Provides extension methods for IServiceCollection to register the identity UI component services.
/// </summary>
public static class ServicesExtensions
{
    /// <summary>
    /// Registers the identity UI component services with the specified service collection.
    /// </summary>
    /// <param name="services">The IServiceCollection to which the services will be added.</param>
    public static void AddB3IdentityUIComponents(this IServiceCollection services,IServiceBusPublisherFactory<Saga> sagaPublisherFactory, IIdentityUIConfiguration identityUIConfiguration, IErrorLogger errorLogger)
    {
        // TryAdd skips any service type that is already registered, so a host can register its own
        // implementations before this call to replace these.
        services.TryAddSingleton<IEmailValidator, BasicEmailValidator>();
        services.TryAddSingleton<ISmtpMailboxEmailValidator, SmtpMailboxEmailValidator>();
        services.TryAddSingleton<ICaptchaValidator, CaptchaValidator>();
        services.TryAddSingleton(new GoogleCaptchaConfiguration { CaptchaSecretKey = identityUIConfiguration.GoogleCaptchaSecretKey, CaptchaSitekey = identityUIConfiguration.GoogleCaptchaSiteKey });
        services.TryAddSingleton(sagaPublisherFactory);
        // A sender set in the configuration wins; otherwise the default sender publishes through
        // the same saga publisher factory.
        services.TryAddSingleton<IConfirmationEmailSender>(identityUIConfiguration.ConfirmationEmailSender ?? new DefaultConfirmationEmailSender(sagaPublisherFactory));
        // IIdentityUserCommands must be registered elsewhere, or resolving IUserCommands throws.
        services.TryAddSingleton<IUserCommands>(sp => new UserCommands(sp.GetRequiredService<IIdentityUserCommands>(), errorLogger));       
    }
}
