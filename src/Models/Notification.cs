/*
 * A notice listed through the API, optionally pointing at a related row by entity name and id;
 * IsRead starts false.
 */
namespace DRAROLIO.ORG.Api.Models;

public class Notification
{
    public int Id { get; set; }
    public string Type { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
    public string? RelatedEntity { get; set; }
    public int? RelatedId { get; set; }
    public bool IsRead { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
