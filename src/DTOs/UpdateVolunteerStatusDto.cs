/*
 * Wraps a single status string in an immutable positional record.
 */
namespace DRAROLIO.ORG.Api.DTOs
{
    /// <summary>
    /// The record accepts any string, even an empty one, because it performs no checks.
    /// </summary>
    public record UpdateVolunteerStatusDto(string Status);
}
