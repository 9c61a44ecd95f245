namespace DRAROLIO.ORG.Api.Services;

/// <summary>
/// Errors holds every message from one validation pass. Message stays a generic summary.
/// </summary>
public sealed class WorkflowValidationException(IReadOnlyList<string> errors)
    : Exception("One or more required fields are missing.")
{
    public IReadOnlyList<string> Errors { get; } = errors;
}
