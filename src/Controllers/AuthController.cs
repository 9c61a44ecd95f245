using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.DTOs;
using DRAROLIO.ORG.Api.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Controllers;

[ApiController]
[Route("api/auth")]
public class AuthController : ControllerBase
{
    private readonly AppDbContext _db;
    private readonly ITokenService _tokens;

    public AuthController(AppDbContext db, ITokenService tokens) { _db = db; _tokens = tokens; }

    // POST /api/auth/login
    [HttpPost("login")]
    public async Task<IActionResult> Login(LoginDto dto)
    {
        // An unknown, inactive or wrong-password user gets the same 401, so the answer does not
        // tell which one it was.
        var user = await _db.AdminUsers.FirstOrDefaultAsync(u => u.Username == dto.Username && u.IsActive);
        if (user is null || !BCrypt.Net.BCrypt.Verify(dto.Password, user.PasswordHash))
            return Unauthorized();

        var (token, expiresAtUtc) = _tokens.GenerateToken(user);
        return Ok(new { token, expiresAtUtc });
    }
}
