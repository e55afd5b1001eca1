// Stand-in for the maker's TELTATRO.Messaging.Core package and its message bus (a server that
// commands other machines, not rebuilt here): a saga of tasks is built and its next task enqueued to
// an in-memory publisher that keeps and logs each message.
using Microsoft.Extensions.Logging;
using TELTATRO.Messaging.Core.ServiceBus;
using TELTATRO.Messaging.Core.Workflow.Parameters;

namespace TELTATRO.Messaging.Core.ServiceBus
{
    public interface IServiceBusPublisher<in T>
    {
        Task PublishAsync(T message);
    }

    public interface IServiceBusPublisherFactory<in T>
    {
        IServiceBusPublisher<T> CreatePublisher(string? queueName);
    }

    /// <summary>Keeps every message enqueued through it, and logs it.</summary>
    public class InMemoryServiceBusPublisherFactory<T>(ILogger<InMemoryServiceBusPublisherFactory<T>> logger) : IServiceBusPublisherFactory<T>
    {
        private readonly List<(string? QueueName, T Message)> _published = [];
        private readonly ILogger _logger = logger;

        public IReadOnlyList<(string? QueueName, T Message)> Published { get { lock (_published) return _published.ToList(); } }

        public IServiceBusPublisher<T> CreatePublisher(string? queueName) => new Publisher(this, queueName);

        private sealed class Publisher(InMemoryServiceBusPublisherFactory<T> owner, string? queueName) : IServiceBusPublisher<T>
        {
            public Task PublishAsync(T message)
            {
                lock (owner._published) owner._published.Add((queueName, message));
                owner._logger.LogInformation("Service bus: enqueued to {Queue}: {Message}", queueName ?? "(default)", message);
                return Task.CompletedTask;
            }
        }
    }
}

namespace TELTATRO.Messaging.Core.Workflow.Parameters
{
    public class EmailTaskParameters
    {
        public string TaskName { get; private init; } = "";
        public string TenantCode { get; private init; } = "";
        public string ToName { get; private init; } = "";
        public string ToAddress { get; private init; } = "";
        public string Subject { get; private init; } = "";
        public string EmailType { get; private init; } = "";
        public string DocumentTemplateName { get; private init; } = "";
        public string CcAddress { get; private init; } = "";
        public string BccAddress { get; private init; } = "";
        public string FromName { get; private init; } = "";
        public string FromAddress { get; private init; } = "";

        public static EmailTaskParameters Create(string taskName, string? tenantCode, string? toName, string? toAddress,
            string subject, string emailType, string documentTemplateName, string ccAddress, string bccAddress,
            string? fromName, string? fromAddress) =>
            new()
            {
                TaskName = taskName, TenantCode = tenantCode ?? "", ToName = toName ?? "", ToAddress = toAddress ?? "",
                Subject = subject, EmailType = emailType, DocumentTemplateName = documentTemplateName,
                CcAddress = ccAddress, BccAddress = bccAddress, FromName = fromName ?? "", FromAddress = fromAddress ?? ""
            };

        public override string ToString() =>
            $"{TaskName} '{Subject}' from {FromName} <{FromAddress}> to {ToName} <{ToAddress}> with document {DocumentTemplateName}";
    }
}

namespace TELTATRO.Messaging.Core.Workflow
{
    public abstract record SagaTask(string Kind);

    public record BuildDocumentTask(string TemplateName, string DocumentGroup, IReadOnlyDictionary<string, string> Parameters, string? OutputFileFormat)
        : SagaTask("BuildDocument")
    {
        public override string ToString() =>
            $"BuildDocument {TemplateName}/{DocumentGroup} as {OutputFileFormat} with {string.Join(", ", Parameters.Select(p => $"{p.Key}={p.Value}"))}";
    }

    public record SendEmailTask(EmailTaskParameters Parameters) : SagaTask("SendEmail")
    {
        public override string ToString() => Parameters.ToString();
    }

    /// <summary>A named series of tasks; each is enqueued in turn, starting with the first.</summary>
    public class Saga
    {
        public string Name { get; init; } = "";
        public string TenantCode { get; init; } = "";
        public IReadOnlyList<SagaTask> Tasks { get; init; } = [];
        public int NextTaskIndex { get; private set; }

        public async Task EnqueueNextTask(IServiceBusPublisherFactory<Saga> publisherFactory, string? queueName)
        {
            if (NextTaskIndex >= Tasks.Count)
                throw new InvalidOperationException("The saga has no task left to enqueue.");
            await publisherFactory.CreatePublisher(queueName).PublishAsync(this);
            NextTaskIndex++;
        }

        public override string ToString() =>
            $"saga '{Name}' of tenant {TenantCode}, next task {NextTaskIndex + 1} of {Tasks.Count}: " + string.Join(" | ", Tasks);
    }

    public class SagaBuilder
    {
        private string _name = "";
        private string _tenantCode = "";
        private readonly List<SagaTask> _tasks = [];

        public SagaBuilder CreateSaga(string name, string? tenantCode)
        {
            _name = name;
            _tenantCode = tenantCode ?? "";
            _tasks.Clear();
            return this;
        }

        public SagaBuilder AddBuildDocumentTask(string templateName, string documentGroup,
            IDictionary<string, string>? parameters = null, string? outputFileFormat = null)
        {
            _tasks.Add(new BuildDocumentTask(templateName, documentGroup,
                new Dictionary<string, string>(parameters ?? new Dictionary<string, string>()), outputFileFormat));
            return this;
        }

        public SagaBuilder AddSendEmailTask(EmailTaskParameters parameters)
        {
            _tasks.Add(new SendEmailTask(parameters));
            return this;
        }

        public Saga Build() => new() { Name = _name, TenantCode = _tenantCode, Tasks = _tasks.ToList() };
    }
}
