namespace DRAROLIO.ORG.Api.Services;

/// <summary>
/// Exception thrown by the Meta Graph API client when a request fails.
/// </summary>
public sealed class MetaGraphException : Exception
{
    /// <summary>
    /// Carries only a message; no status code or inner exception is kept.
    /// </summary>
    public MetaGraphException(string message) : base(message)
    {
    }
}
