/*
 * Sends a sign-up confirmation email by building a two-step saga for the new user's tenant. The
 * first step renders the ConfirmationEmail template to HTML from the user's details. The second
 * emails the user using the given sender name and address. The built saga is then passed with the
 * injected publisher factory to EnqueueNextTask.
 */
using TELTATRO.Identity.UI.BlazorComponents.Models;
using TELTATRO.Messaging.Core.ServiceBus;
using TELTATRO.Messaging.Core.Workflow;
using TELTATRO.Messaging.Core.Workflow.Parameters;

namespace TELTATRO.Identity.UI.BlazorComponents.Commands
{
    public class DefaultConfirmationEmailSender(IServiceBusPublisherFactory<Saga> workflowMessagePublisherFactory) : IConfirmationEmailSender
    {
        private const string _documentTemplateName = "ConfirmationEmail";
        private const string _documentGroup = "CGP";
        private readonly IServiceBusPublisherFactory<Saga> _workflowMessagePublisherFactory = workflowMessagePublisherFactory;

        public async Task Send(SignUpModel newUser, string userID, string fromName, string fromAddress)
        {
            // Values for the document template; each comes from the sign-up model except UserID,
            // which the caller supplies.
            var documentParameters = new Dictionary<string, string>
                {
                    { "UserID", userID },
                    { "Name", newUser.Name },
                    { "FirstName", newUser.FirstName },
                    { "LastName", newUser.LastName },
                    { "Email", newUser.Email },
                    { "TenantCode", newUser.TenantCode },
                };

            // The email task is given the same template name as the document task built just
            // before it.
            await new SagaBuilder().CreateSaga("", newUser.TenantCode)
                .AddBuildDocumentTask(_documentTemplateName, _documentGroup, parameters: documentParameters, outputFileFormat: "Html")
                .AddSendEmailTask(
                    EmailTaskParameters.Create(
                        "SendEmail", newUser.TenantCode, 
                        newUser.Name, newUser.Email, "Email confirmation", "Confirmation", 
                        _documentTemplateName, "", "", 
                        fromName, fromAddress))
                .Build().EnqueueNextTask(_workflowMessagePublisherFactory, null);
        }
    }
}
