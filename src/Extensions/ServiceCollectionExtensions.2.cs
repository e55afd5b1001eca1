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
/// Extension methods for <see cref="IServiceCollection"/> providing the Identity UI Blick registration.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers required email and captcha validators and sender services for
    /// the Identity UI Blick. Validators are registered as singletons, bound to configuration;
    /// the confirmation email sender is registered as a singleton using a saga publisher factory.
    /// </summary>
    /// <param name="services">The service collection to add services to.</param>
    /// <returns>The same <see cref="IServiceCollection"/> instance for chaining.</returns>
    public static IServiceCollection AddB3IdentityUIComponents( this IServiceCollection services)
    {
        // TryAdd keeps any registration the host made earlier, so a host can replace these
        // defaults by registering first.
        services.TryAddSingleton<IEmailValidator, BasicEmailValidator>();
        services.TryAddSingleton<ISmtpMailboxEmailValidator, SmtpMailboxEmailValidator>();
        services.TryAddSingleton<ICaptchaValidator, CaptchaValidator>(); 
        
        // Built once on first resolution; this singleton keeps the captcha keys read at that
        // moment.
        services.TryAddSingleton<GoogleCaptchaConfiguration>(provider => {
            var ic = provider.GetRequiredService<Microsoft.Extensions.Options.IOptions<IdentityUIBlickConfiguration>>().Value;
            return new GoogleCaptchaConfiguration()
            {
                CaptchaSecretKey = ic.GoogleCaptchaSecretKey,
                CaptchaSitekey = ic.GoogleCaptchaSiteKey
            };
        });

        // EmailConfiguration takes its sender name and address from IdentityUIBlickConfiguration
        // rather than from its own section.
        services
           .AddOptions<EmailConfiguration>()
           .Configure<Microsoft.Extensions.Options.IOptions<IdentityUIBlickConfiguration>>(
               (email, blick) =>
               {
                   email.FromName = blick.Value.EmailFromName;
                   email.FromEmail = blick.Value.EmailFromEmail;
               });

        // Resolution throws unless the container holds an IServiceBusPublisherFactory<Saga>. The
        // same holds for IIdentityUserCommands and IErrorLogger below.
        services.TryAddSingleton<IConfirmationEmailSender>(provider => {
            var publisherFactory =
                provider.GetRequiredService<IServiceBusPublisherFactory<Saga>>();
            return new DefaultConfirmationEmailSender( publisherFactory);
        });

        services.TryAddSingleton<IUserCommands>(provider =>
        {
            var commands = provider.GetRequiredService<IIdentityUserCommands>();
            var errorLogger = provider.GetRequiredService<IErrorLogger>();
            return new UserCommands(commands, errorLogger);
        });

        return services;
    }
}
