/*
 * Manages projects: listing newest first, creating from a DTO, changing status and deleting. There
 * is no class-level policy; viewing needs projects.view and every change needs projects.manage.
 * Each change is saved through AppDbContext first, and only after that does IAuditService record
 * it, so a failed save leaves no audit entry.
 */
using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.DTOs;
using DRAROLIO.ORG.Api.Models;
using DRAROLIO.ORG.Api.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Controllers;

[ApiController]
[Route("api/[controller]")]
public class ProjectsController : ControllerBase
{
    private readonly AppDbContext _db;
    private readonly IAuditService _audit;

    public ProjectsController(AppDbContext db, IAuditService audit) { _db = db; _audit = audit; }

    // GET /api/projects
    [HttpGet]
    [Authorize(Policy = "Permission:projects.view")]
    public async Task<ActionResult<IEnumerable<Project>>> GetAll()
        => Ok(await _db.Projects.OrderByDescending(p => p.CreatedAt).ToListAsync());

    // POST /api/projects
    [HttpPost]
    [Authorize(Policy = "Permission:projects.manage")]
    public async Task<ActionResult<Project>> Create(CreateProjectDto dto)
    {
        // Status is not taken from the DTO, so a new project starts with whatever default Project
        // gives it.
        var project = new Project
        {
            Name = dto.Name, ParentProgram = dto.ParentProgram,
            Description = dto.Description, Location = dto.Location,
            ManagerName = dto.ManagerName, Budget = dto.Budget,
            BeneficiaryCount = dto.BeneficiaryCount, StartDate = dto.StartDate,
            EndDate = dto.EndDate
        };
        _db.Projects.Add(project);
        // Saving assigns project.Id, which the audit entry then uses.
        await _db.SaveChangesAsync();
        await _audit.LogAsync("Create", "Project", project.Id.ToString(), project.Name);
        return Ok(project);
    }

    // PUT /api/projects/{id}/status
    [HttpPut("{id:int}/status")]
    [Authorize(Policy = "Permission:projects.manage")]
    public async Task<IActionResult> UpdateStatus(int id, UpdateProjectStatusDto dto)
    {
        // FindAsync looks up by primary key, so an unknown id returns 404 and nothing is changed
        // or audited.
        var project = await _db.Projects.FindAsync(id);
        if (project is null) return NotFound();
        project.Status = dto.Status;
        await _db.SaveChangesAsync();
        // The audit detail holds only the enum name of the new status; the previous status is not
        // kept.
        await _audit.LogAsync("StatusChange", "Project", id.ToString(), dto.Status.ToString());
        return Ok(project);
    }

    // DELETE /api/projects/{id}
    [HttpDelete("{id:int}")]
    [Authorize(Policy = "Permission:projects.manage")]
    public async Task<IActionResult> Delete(int id)
    {
        var project = await _db.Projects.FindAsync(id);
        if (project is null) return NotFound();
        // Remove is a hard delete, and the audit entry records only the id with empty details, so
        // the project's name is not kept anywhere by this call.
        _db.Projects.Remove(project);
        await _db.SaveChangesAsync();
        await _audit.LogAsync("Delete", "Project", id.ToString(), "");
        return NoContent();
    }
}
