namespace DRAROLIO.ORG.Api.DTOs;

public record PermissionViewDto(
    string Key,
    string Label,
    string Category
);

public record RoleViewDto(
    string Name,
    string Description,
    bool IsSystem,
    int UserCount,
    IReadOnlyList<string> Permissions
);

/// <summary>
/// No IsSystem or UserCount here, so callers cannot set them.
/// </summary>
public record CreateRoleDto(
    string Name,
    string Description,
    IReadOnlyList<string> Permissions
);

/// <summary>
/// The name comes from the URL; the permissions replace the role's grants.
/// </summary>
public record UpdateRoleDto(
    string Description,
    IReadOnlyList<string> Permissions
);
