/*
 * Accepts public volunteer signups and lets permitted admins list them and move each one between
 * VolunteerStatus values. Create needs no authentication, while the list and status endpoints need
 * volunteer permissions.
 */
using Microsoft.AspNetCore.Mvc;
using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.DTOs;
using DRAROLIO.ORG.Api.Models;
using DRAROLIO.ORG.Api.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class VolunteersController : ControllerBase
    {
        private readonly AppDbContext _db;

        public VolunteersController(AppDbContext db)
        {
            _db = db;
        }

        // 1. PUBLIC ROUTE: Volunteer Signup Request Submission
        [HttpPost]
        public async Task<IActionResult> Create(CreateVolunteerDto dto)
        {
            // Copies the submitted fields as given; the response holds only a thank-you message,
            // not the new id.
            var volunteer = new Volunteer
            {
                FullName = dto.FullName,
                Email = dto.Email,
                Phone = dto.Phone,
                City = dto.City,
                AreaOfInterest = dto.AreaOfInterest,
                Availability = dto.Availability,
                Message = dto.Message
            };
            _db.Volunteers.Add(volunteer);
            await _db.SaveChangesAsync();
            return Ok(new { message = "Thank you for signing up! Our team will reach out to you soon." });
        }

        // 2. ADMIN ROUTE: Get all volunteer registration requests
        [HttpGet]
        [Authorize(Policy = "Permission:" + AppPermissions.VolunteersView)]
        public async Task<ActionResult<IEnumerable<Volunteer>>> GetAll()
        {
            // Returns full entities, newest first, with no paging.
            var list = await _db.Volunteers.OrderByDescending(v => v.CreatedAt).ToListAsync();
            return Ok(list);
        }

        // 3. ADMIN ROUTE: Update Volunteer onboarding status
        [HttpPut("{id}/status")]
        [Authorize(Policy = "Permission:" + AppPermissions.VolunteersManage)]
        public async Task<IActionResult> UpdateStatus(int id, UpdateVolunteerStatusDto dto)
        {
            var volunteer = await _db.Volunteers.FindAsync(id);
            if (volunteer == null) return NotFound();

            // Parsing ignores case. Enum.TryParse also accepts numeric strings, so IsDefined is
            // what rejects "9"; "2" still passes as Onboarded.
            if (!Enum.TryParse<VolunteerStatus>(dto.Status, true, out var parsedStatus) || !Enum.IsDefined(parsedStatus))
            {
                return BadRequest(new { message = "Invalid status." });
            }

            volunteer.Status = parsedStatus;
            await _db.SaveChangesAsync();
            // The response is the updated entity, not a DTO.
            return Ok(volunteer);
        }
    }
}
