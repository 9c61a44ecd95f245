/*
 * Wraps the rest of the request pipeline so that any exception thrown further down is logged
 * through ILogger, stored as an ExceptionLog row when an AppDbContext can be resolved, and turned
 * into a generic JSON 500 response. If storing the row fails, that failure is logged and
 * swallowed, so the client still gets the 500 reply.
 */
using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace DRAROLIO.ORG.Api.Middleware;

public class ExceptionLoggingMiddleware
{
    /// <summary>
    /// Header names, matched case-insensitively, whose values are replaced with "[redacted]" before
    /// the headers are stored.
    /// </summary>
    private static readonly HashSet<string> SensitiveHeaders = new(StringComparer.OrdinalIgnoreCase)
    {
        "Authorization", "Proxy-Authorization", "Cookie", "Set-Cookie"
    };

    private readonly RequestDelegate _next;
    private readonly ILogger<ExceptionLoggingMiddleware> _logger;

    public ExceptionLoggingMiddleware(RequestDelegate next, ILogger<ExceptionLoggingMiddleware> logger)
    {
        _next = next;
        _logger = logger;
    }

    public async Task InvokeAsync(HttpContext context)
    {
        try
        {
            await _next(context);
        }
        catch (Exception ex)
        {
            try
            {
                // Log to ILogger as well
                _logger.LogError(ex, "Unhandled exception caught by middleware");

                // GetService returns null rather than throwing when no AppDbContext is registered,
                // and then no row is stored.
                var db = context.RequestServices.GetService<AppDbContext>();
                if (db != null)
                {
                    // Unauthenticated requests are recorded as "anonymous", while an authenticated
                    // identity with no name gives null.
                    var username = context.User?.Identity?.IsAuthenticated == true ? context.User?.Identity?.Name : "anonymous";
                    var ip = context.Connection?.RemoteIpAddress?.ToString() ?? "unknown";
                    // Each header becomes one dictionary entry, and ToString joins a header with
                    // several values into a single string.
                    var headers = System.Text.Json.JsonSerializer.Serialize(context.Request.Headers.ToDictionary(h => h.Key, h => SensitiveHeaders.Contains(h.Key) ? "[redacted]" : h.Value.ToString()));

                    var log = new ExceptionLog
                    {
                        Level = "Error",
                        Message = ex.Message,
                        ExceptionType = ex.GetType().FullName,
                        StackTrace = ex.StackTrace,
                        Source = ex.Source,
                        Path = context.Request?.Path,
                        QueryString = context.Request?.QueryString.ToString(),
                        Username = username,
                        IpAddress = ip,
                        Headers = headers,
                        CreatedAt = DateTime.UtcNow
                    };
                    // A failed SaveChanges leaves its entities tracked; the log row is saved alone.
                    db.ChangeTracker.Clear();
                    db.ExceptionLogs.Add(log);
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception logEx)
            {
                // Swallowed so that a storage failure cannot replace the original error, and the
                // 500 response below is still written.
                _logger.LogError(logEx, "Failed to persist exception to DB");
            }

            // Return a generic error response
            context.Response.StatusCode = StatusCodes.Status500InternalServerError;
            context.Response.ContentType = "application/json";
            var response = new { error = "A server error occurred. Please contact support." };
            await context.Response.WriteAsJsonAsync(response);
        }
    }
}
