// Stand-ins for the maker's TELTATRO.Common packages (not served here): the error log, the tenant
// catalog and the null-or-empty helpers that the library calls.
using System.Collections;
using Microsoft.Extensions.Logging;

namespace TELTATRO.Common.Logging
{
    public sealed class LogMetaData
    {
        public static readonly LogMetaData None = new();

        public string? TenantCode { get; private init; }
        public string? Source { get; private init; }
        public string[] Tags { get; private init; } = [];

        public static LogMetaData Create(string? tenantCode, string? source = null, string[]? tags = null) =>
            new() { TenantCode = tenantCode, Source = source, Tags = tags ?? [] };

        public override string ToString() =>
            $"tenant: {TenantCode}, source: {Source}, tags: {string.Join(",", Tags)}";
    }

    public interface IErrorLogger
    {
        void AddToErrorLog(Exception exception, LogMetaData? metaData = null);
    }

    /// <summary>Writes each error to the host's log.</summary>
    public class ErrorLogger(ILogger<ErrorLogger> logger) : IErrorLogger
    {
        public void AddToErrorLog(Exception exception, LogMetaData? metaData = null) =>
            logger.LogError(exception, "Error logged ({MetaData}): {Message}", metaData ?? LogMetaData.None, exception.Message);
    }
}

namespace TELTATRO.Common.Tenancy
{
    public class Tenant
    {
        public string Code { get; set; } = "";
        public string[]? SubtenantCodes { get; set; }
    }

    public interface ITenantCatalog
    {
        Task<Tenant?> GetParentTenant(string tenantCode);
    }

    /// <summary>The tenants kept in memory; a tenant's parent is the one whose SubtenantCodes hold it.</summary>
    public class InMemoryTenantCatalog(ILogger<InMemoryTenantCatalog> logger) : ITenantCatalog
    {
        private readonly List<Tenant> _tenants = [];

        public IReadOnlyList<Tenant> Tenants { get { lock (_tenants) return _tenants.ToList(); } }

        public Tenant Add(string code, string? parentCode = null)
        {
            lock (_tenants)
            {
                if (_tenants.Any(t => t.Code.Equals(code, StringComparison.OrdinalIgnoreCase)))
                    throw new InvalidOperationException($"The tenant {code} already exists.");
                var parent = parentCode == null ? null
                    : _tenants.FirstOrDefault(t => t.Code == parentCode) ?? throw new InvalidOperationException($"No parent tenant {parentCode}.");
                if (parent != null) parent.SubtenantCodes = [.. parent.SubtenantCodes ?? [], code];
                var tenant = new Tenant { Code = code };
                _tenants.Add(tenant);
                logger.LogInformation("Tenant catalog: added {Code} under {Parent}", code, parentCode ?? "(none)");
                return tenant;
            }
        }

        public void Remove(string code)
        {
            lock (_tenants)
            {
                _tenants.RemoveAll(t => t.Code == code);
                foreach (var t in _tenants.Where(t => t.SubtenantCodes?.Contains(code) == true))
                    t.SubtenantCodes = t.SubtenantCodes!.Where(c => c != code).ToArray();
                logger.LogInformation("Tenant catalog: deactivated {Code}", code);
            }
        }

        public Task<Tenant?> GetParentTenant(string tenantCode)
        {
            logger.LogInformation("Tenant catalog: parent of {Code} asked", tenantCode);
            lock (_tenants)
                return Task.FromResult(_tenants.FirstOrDefault(t => t.SubtenantCodes?.Contains(tenantCode) == true));
        }
    }
}

namespace TELTATRO.Common.OtherExtensions
{
    public static class StringFunctions
    {
        public static bool IsNullOrEmpty(string? value) => string.IsNullOrEmpty(value);
    }

    public static class NullOrEmptyExtensions
    {
        public static bool IsNullOrEmpty(this string? value) => string.IsNullOrEmpty(value);

        public static bool IsNullOrEmpty(this IEnumerable? items) => items == null || !items.GetEnumerator().MoveNext();
    }
}
