using TELTATRO.Identity.Client.Admin;
using TELTATRO.Identity.UI.BlazorComponents.Commands;
using TELTATRO.Identity.UI.BlazorComponents.Configuration;
using TELTATRO.Identity.UI.BlazorComponents.Validators;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using TELTATRO.Common.Logging;
using TELTATRO.Messaging.Core.ServiceBus;
using TELTATRO.Messaging.Core.Workflow;
using TELTATRO.Identity.UI.BlazorComponents.Services;

namespace TELTATRO.Identity.UI.BlazorComponents.Extensions;

/// <summary>
/// Service collection extension methods for the Identity UI components.
/// Extension methods for <see cref="IServiceCollection"/> providing the Identity UI Blick registration.
/// </summary>
public static class ServiceCollectionExtensions {
  /// <summary>
  /// Registers the services that drive the Users screens: the email and captcha
  /// validators, the captcha and email configuration, the confirmation email
  /// sender and the <see cref="IUserCommands"/> command.
  /// Registers required email and captcha validators and sender services for
  /// the Identity UI Blick. Validators are registered as singletons, bound to configuration;
  /// the confirmation email sender is registered as a singleton using a saga publisher factory.
  /// </summary>
  /// <param name="services">The service collection to add services to.</param>
  /// <returns>The same <see cref="IServiceCollection"/> instance for chaining.</returns>
  public static IServiceCollection AddB3IdentityUIComponents(this IServiceCollection services) {
    // TryAdd keeps any registration made earlier, so a host can supply its own validator, and a
    // second call registers nothing twice.
    services.TryAddSingleton<IEmailValidator, BasicEmailValidator>();
    services.TryAddSingleton<ISmtpMailboxEmailValidator, SmtpMailboxEmailValidator>();
    services.TryAddSingleton<ICaptchaValidator, CaptchaValidator>();
    services.TryAddSingleton(provider => {
      // This is read once, at the first request for the captcha configuration, so later changes to
      // the options are not seen.
      // Built once on first resolution; this singleton keeps the captcha keys read at that
      // moment.
      var blick = provider.GetRequiredService<IOptions<IdentityUIBlickConfiguration>>().Value;
      return new GoogleCaptchaConfiguration {
                                              CaptchaSecretKey = blick.GoogleCaptchaSecretKey,
                                              CaptchaSitekey   = blick.GoogleCaptchaSiteKey
                                            };
    });

    // This is not a TryAdd. Each call appends another configure step, and the steps run when
    // EmailConfiguration is first built.
    // EmailConfiguration takes its sender name and address from IdentityUIBlickConfiguration
    // rather than from its own section.
    services.AddOptions<EmailConfiguration>().Configure<IOptions<IdentityUIBlickConfiguration>>(
      (email, blick) => {
        email.FromName  = blick.Value.EmailFromName;
        email.FromEmail = blick.Value.EmailFromEmail;
      });

    // Dependencies are resolved at first request, so a missing publisher factory or command
    // service throws then rather than at startup.
    // Resolution throws unless the container holds an IServiceBusPublisherFactory<Saga>. The
    // same holds for IIdentityUserCommands and IErrorLogger below.
    services.TryAddSingleton<IConfirmationEmailSender>(
      provider => new DefaultConfirmationEmailSender(provider.GetRequiredService<IServiceBusPublisherFactory<Saga>>()));

    services.TryAddSingleton<IUserCommands>(
      provider => new UserCommands(
                    provider.GetRequiredService<IIdentityUserCommands>(),
                    provider.GetRequiredService<IErrorLogger>()));

    services.TryAddSingleton<IEmailSender, EmailSender>();

    return services;
  }
}
