/*
 * Contract the controllers call after saving changes to record audit entries.
 */
namespace DRAROLIO.ORG.Api.Services
{
    public interface IAuditService
    {
        Task LogAsync(string action, string entity, string entityId, string details = "");
    }
}
