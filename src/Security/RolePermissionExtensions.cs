/*
 * Declares two records: a role's seed data with its permission keys, and an authorization
 * requirement naming one permission key.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Security;

public sealed record RoleSeed(string Name, string Description, IReadOnlySet<string> Permissions);

public sealed record PermissionRequirement(string PermissionKey) : IAuthorizationRequirement;
