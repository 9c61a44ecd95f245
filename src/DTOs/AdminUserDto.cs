/*
 * Records that carry admin user data: create and update inputs, a read view with id and creation
 * time, and login credentials.
 */
namespace DRAROLIO.ORG.Api.DTOs;

public record CreateAdminUserDto(
    string Username,
    string Password,
    string DisplayName,
    string Role
);

public record UpdateAdminUserDto(
    string DisplayName,
    string Role,
    bool IsActive
);

public record AdminUserViewDto(
    int Id,
    string Username,
    string DisplayName,
    string Role,
    bool IsActive,
    DateTime CreatedAt
);

public record LoginDto(
    string Username,
    string Password
);
