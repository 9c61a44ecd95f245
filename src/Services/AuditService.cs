using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.Models;

namespace DRAROLIO.ORG.Api.Services;

/// <summary>
/// Writes one AuditLog row per call, under the name of the signed-in user.
/// </summary>
public sealed class AuditService(AppDbContext db, IHttpContextAccessor httpContextAccessor) : IAuditService
{
    public async Task LogAsync(string action, string entity, string entityId, string details = "")
    {
        db.AuditLogs.Add(new AuditLog
        {
            Action = action,
            Entity = entity,
            EntityId = entityId,
            Details = details,
            Username = httpContextAccessor.HttpContext?.User.Identity?.Name,
            CreatedAt = DateTime.UtcNow
        });
        await db.SaveChangesAsync();
    }
}
