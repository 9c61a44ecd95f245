/*
 * Declares issuing a token for an admin user, returned together with its UTC expiry.
 */
using System;
using DRAROLIO.ORG.Api.Models;

namespace DRAROLIO.ORG.Api.Services;

public interface ITokenService
{
    (string Token, DateTime ExpiresAtUtc) GenerateToken(AdminUser user);
}
