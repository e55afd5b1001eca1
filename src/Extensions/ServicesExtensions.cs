using TELTATRO.Common.Logging;
using TELTATRO.Identity.UI.BlazorComponents.Commands;
using TELTATRO.Identity.UI.BlazorComponents.Configuration;
using TELTATRO.Identity.UI.BlazorComponents.Services;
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
    /// TryAdd registrations keep any service the host registered earlier, so calling this more than
    /// once adds nothing new.
    /// </summary>
    /// <param name="services">The IServiceCollection to which the services will be added.</param>
    public static void AddB3IdentityUIComponents(this IServiceCollection services,
        IServiceBusPublisherFactory<Saga> sagaPublisherFactory,
        IIdentityUIConfiguration identityUIConfiguration,
        IErrorLogger errorLogger)
    {
        // TryAdd skips any service type that is already registered, so a host can register its own
        // implementations before this call to replace these.
        services.TryAddSingleton<IEmailValidator, BasicEmailValidator>();
        services.TryAddSingleton<ISmtpMailboxEmailValidator, SmtpMailboxEmailValidator>();
        services.TryAddSingleton<ICaptchaValidator, CaptchaValidator>();
        // Key values are read here, once, at registration.
        services.TryAddSingleton(new GoogleCaptchaConfiguration
        {
            CaptchaSecretKey = identityUIConfiguration.GoogleCaptchaSecretKey,
            CaptchaSitekey = identityUIConfiguration.GoogleCaptchaSiteKey
        });
        services.TryAddSingleton(sagaPublisherFactory);
        // A sender given in configuration takes precedence; otherwise the default one publishes
        // through the supplied factory.
        services.TryAddSingleton<IConfirmationEmailSender>(identityUIConfiguration.ConfirmationEmailSender ??
                                 new DefaultConfirmationEmailSender(sagaPublisherFactory));
        // IIdentityUserCommands must be registered elsewhere, or resolving IUserCommands throws.
        // Resolved on first use, so IIdentityUserCommands must be registered by then;
        // GetRequiredService throws otherwise.
        services.TryAddSingleton<IUserCommands>(sp =>
        {
            var admin = sp.GetRequiredService<TELTATRO.Identity.Client.Admin.IIdentityUserCommands>();
            return new UserCommands(admin, errorLogger);
        });
        services.TryAddSingleton<IEmailSender, EmailSender>();
    }
}
