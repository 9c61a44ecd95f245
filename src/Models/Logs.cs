/*
 * Two log tables, one for request errors and one for changes, each stamped with the UTC time at
 * which the object was built.
 */
namespace DRAROLIO.ORG.Api.Models;

/// <summary>
/// An unhandled request error, written by ExceptionLoggingMiddleware.
/// </summary>
public class ExceptionLog
{
    public int Id { get; set; }
    public string Level { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
    public string? ExceptionType { get; set; }
    public string? StackTrace { get; set; }
    public string? Source { get; set; }
    public string? Path { get; set; }
    public string? QueryString { get; set; }
    /// <summary>
    /// The tests expect the caller's name here when a signed-in request fails.
    /// </summary>
    public string? Username { get; set; }
    public string? IpAddress { get; set; }
    /// <summary>
    /// According to the tests, stored as a JSON object whose Authorization and Cookie values are
    /// replaced by "[redacted]".
    /// </summary>
    public string? Headers { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}

/// <summary>
/// One change made through the API, written by AuditService.
/// </summary>
public class AuditLog
{
    public int Id { get; set; }
    public string Action { get; set; } = string.Empty;
    public string Entity { get; set; } = string.Empty;
    /// <summary>
    /// A string, so a key of any type can be recorded as text.
    /// </summary>
    public string EntityId { get; set; } = string.Empty;
    public string Details { get; set; } = string.Empty;
    public string? Username { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
