/*
 * Issues HMAC-SHA256 JSON Web Tokens carrying a user's id, name and role. It also supplies the
 * same key to the bearer validation in Program.cs, so the tokens it issues verify there.
 */
using System.Security.Claims;
using System.Text;
using DRAROLIO.ORG.Api.Models;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace DRAROLIO.ORG.Api.Services;

/// <summary>
/// Signs administrator tokens with the "Jwt:Key" setting; they last "Jwt:ExpiryMinutes".
/// </summary>
public sealed class TokenService(IConfiguration configuration) : ITokenService
{
    public (string Token, DateTime ExpiresAtUtc) GenerateToken(AdminUser user)
    {
        // Defaults to 120 minutes when Jwt:ExpiryMinutes is absent; the same instant goes into the
        // token and is returned to the caller.
        var expiresAtUtc = DateTime.UtcNow.AddMinutes(configuration.GetValue("Jwt:ExpiryMinutes", 120));
        var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity(
            [
                new Claim(ClaimTypes.NameIdentifier, user.Id.ToString()),
                new Claim(ClaimTypes.Name, user.Username),
                new Claim(ClaimTypes.Role, user.Role)
            ]),
            Expires = expiresAtUtc,
            SigningCredentials = new SigningCredentials(SigningKey(configuration), SecurityAlgorithms.HmacSha256)
        });
        return (token, expiresAtUtc);
    }

    /// <summary>
    /// Reads the setting on every call, so a missing key throws wherever the key is first needed
    /// rather than at start.
    /// </summary>
    public static SymmetricSecurityKey SigningKey(IConfiguration configuration) =>
        new(Encoding.UTF8.GetBytes(configuration["Jwt:Key"]
            ?? throw new InvalidOperationException("The Jwt:Key setting is missing.")));
}
