/*
 * Exposes the beneficiary HTTP API: listing, reading, registering, status changes, notes and
 * deletion work directly on AppDbContext, while the case file, admissions and discharges go
 * through IBeneficiaryWorkflowService. Every action is gated by a permission policy, with
 * beneficiaries.view for reads and beneficiaries.manage for writes. Direct writes save to the
 * database first and then record an entry through IAuditService, so an audit entry is only written
 * after the change has been stored. The workflow POST actions turn the service's exceptions into
 * ProblemDetails responses with status 400, 404 or 409.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.DTOs;
using DRAROLIO.ORG.Api.Models;
using DRAROLIO.ORG.Api.Services;

namespace DRAROLIO.ORG.Api.Controllers;

[ApiController]
[Route("api/[controller]")]
public class BeneficiariesController : ControllerBase
{
    /// <summary>
    /// Request-scoped database context shared by all the actions that read or write entities
    /// directly rather than through the workflow service.
    /// </summary>
    private readonly AppDbContext _db;
    private readonly IAuditService _audit;
    private readonly IBeneficiaryWorkflowService _workflow;

    public BeneficiariesController(AppDbContext db, IAuditService audit, IBeneficiaryWorkflowService workflow)
    { _db = db; _audit = audit; _workflow = workflow; }

    [HttpGet]
    [Authorize(Policy = "Permission:beneficiaries.view")]
    public async Task<ActionResult<IEnumerable<Beneficiary>>> GetAll([FromQuery] string? search, [FromQuery] BeneficiaryStatus? status)
    {
        // Notes are loaded eagerly so that each returned beneficiary carries its notes in the
        // response.
        var query = _db.Beneficiaries.Include(b => b.Notes).AsQueryable();
        // The search term is matched as a substring of either the name or the phone, and it is
        // skipped when it is null, empty or only whitespace.
        if (!string.IsNullOrWhiteSpace(search))
            query = query.Where(b => b.FullName.Contains(search) || b.Phone.Contains(search));
        // When both filters are given they combine with AND; for example search "07" with a status
        // returns only rows that match the substring and also have that status.
        if (status.HasValue)
            query = query.Where(b => b.Status == status);
        // Newest registrations come first, and the whole filtered set is returned in one list.
        var list = await query.OrderByDescending(b => b.RegisteredAt).ToListAsync();
        return Ok(list);
    }

    [HttpGet("{id:int}")]
    [Authorize(Policy = "Permission:beneficiaries.view")]
    public async Task<ActionResult<Beneficiary>> GetOne(int id)
    {
        var b = await _db.Beneficiaries.Include(b => b.Notes).FirstOrDefaultAsync(b => b.Id == id);
        return b == null ? NotFound() : Ok(b);
    }

    [HttpGet("{id:int}/case-file")]
    [Authorize(Policy = "Permission:beneficiaries.view")]
    [ProducesResponseType(typeof(BeneficiaryCaseFileResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<BeneficiaryCaseFileResponse>> GetCaseFile(int id, CancellationToken cancellationToken)
    {
        // A null result from the service means no case file exists for this id, and it is reported
        // as a bare 404.
        var caseFile = await _workflow.GetCaseFileAsync(id, cancellationToken);
        return caseFile == null ? NotFound() : Ok(caseFile);
    }

    [HttpGet("{id:int}/admissions/{admissionId:int}")]
    [Authorize(Policy = "Permission:beneficiaries.view")]
    [ProducesResponseType(typeof(BeneficiaryAdmissionResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<BeneficiaryAdmissionResponse>> GetAdmission(int id, int admissionId, CancellationToken cancellationToken)
    {
        var admission = await _workflow.GetAdmissionAsync(id, admissionId, cancellationToken);
        return admission == null ? NotFound() : Ok(admission);
    }

    [HttpPost("{id:int}/admissions")]
    [Authorize(Policy = "Permission:beneficiaries.manage")]
    [ProducesResponseType(typeof(BeneficiaryAdmissionResponse), StatusCodes.Status201Created)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status409Conflict)]
    public async Task<ActionResult<BeneficiaryAdmissionResponse>> CreateAdmission(
        int id,
        CreateBeneficiaryAdmissionRequest request,
        CancellationToken cancellationToken)
    {
        try
        {
            // CreatedAtAction builds the Location header from GetAdmission's route using both the
            // beneficiary id and the new admission id.
            var admission = await _workflow.CreateAdmissionAsync(id, request, cancellationToken);
            return CreatedAtAction(nameof(GetAdmission), new { id, admissionId = admission.Id }, admission);
        }
        catch (WorkflowValidationException ex)
        {
            // Catch clauses are tried in order, so the specific validation exception is handled
            // before the broader ArgumentException clause below.
            return WorkflowValidationProblem(ex.Errors);
        }
        catch (ArgumentException ex)
        {
            return BadRequest(new ProblemDetails
            {
                Title = "Invalid form data",
                Detail = ex.Message,
                Status = StatusCodes.Status400BadRequest
            });
        }
        catch (KeyNotFoundException)
        {
            // A KeyNotFoundException from the service is mapped to "Beneficiary not found". The
            // exception message is not passed on to the client.
            return NotFound(new ProblemDetails
            {
                Title = "Beneficiary not found",
                Status = StatusCodes.Status404NotFound
            });
        }
        catch (InvalidOperationException ex)
        {
            // An InvalidOperationException is treated as a state conflict, and its message is sent
            // back as the Detail.
            return Conflict(new ProblemDetails
            {
                Title = "Admission conflict",
                Detail = ex.Message,
                Status = StatusCodes.Status409Conflict
            });
        }
    }

    [HttpGet("{id:int}/discharges/{dischargeId:int}")]
    [Authorize(Policy = "Permission:beneficiaries.view")]
    [ProducesResponseType(typeof(BeneficiaryDischargeResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<BeneficiaryDischargeResponse>> GetDischarge(
        int id,
        int dischargeId,
        CancellationToken cancellationToken)
    {
        var discharge = await _workflow.GetDischargeAsync(id, dischargeId, cancellationToken);
        return discharge == null ? NotFound() : Ok(discharge);
    }

    [HttpPost("{id:int}/discharges")]
    [Authorize(Policy = "Permission:beneficiaries.manage")]
    [ProducesResponseType(typeof(BeneficiaryDischargeResponse), StatusCodes.Status201Created)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status409Conflict)]
    public async Task<ActionResult<BeneficiaryDischargeResponse>> CreateDischarge(
        int id,
        CreateBeneficiaryDischargeRequest request,
        CancellationToken cancellationToken)
    {
        try
        {
            // Follows the same exception-to-status mapping as CreateAdmission, but the conflict
            // title names the discharge instead.
            var discharge = await _workflow.CreateDischargeAsync(id, request, cancellationToken);
            return CreatedAtAction(nameof(GetDischarge), new { id, dischargeId = discharge.Id }, discharge);
        }
        catch (WorkflowValidationException ex)
        {
            return WorkflowValidationProblem(ex.Errors);
        }
        catch (ArgumentException ex)
        {
            return BadRequest(new ProblemDetails
            {
                Title = "Invalid form data",
                Detail = ex.Message,
                Status = StatusCodes.Status400BadRequest
            });
        }
        catch (KeyNotFoundException)
        {
            return NotFound(new ProblemDetails
            {
                Title = "Beneficiary not found",
                Status = StatusCodes.Status404NotFound
            });
        }
        catch (InvalidOperationException ex)
        {
            return Conflict(new ProblemDetails
            {
                Title = "Discharge conflict",
                Detail = ex.Message,
                Status = StatusCodes.Status409Conflict
            });
        }
    }

    [HttpPost]
    [Authorize(Policy = "Permission:beneficiaries.manage")]
    public async Task<ActionResult<Beneficiary>> Create(CreateBeneficiaryDto dto)
    {
        // Only fields copied from the DTO are set here. Status, RegisteredAt and Id are left to
        // the entity's defaults or to the database.
        var beneficiary = new Beneficiary
        {
            FullName = dto.FullName,
            Gender = dto.Gender,
            DateOfBirth = dto.DateOfBirth,
            Phone = dto.Phone,
            Address = dto.Address,
            GuardianName = dto.GuardianName,
            FamilyEconomicInfo = dto.FamilyEconomicInfo,
            ConditionNotes = dto.ConditionNotes,
            NeedsAssessment = dto.NeedsAssessment,
            ProgramsAssigned = dto.ProgramsAssigned,
            CaseWorker = dto.CaseWorker,
            State = dto.State,
            District = dto.District,
            Village = dto.Village
        };
        _db.Beneficiaries.Add(beneficiary);
        // The first save stores the beneficiary, so the notification below reads beneficiary.Id
        // after this call and gets the stored key.
        await _db.SaveChangesAsync();

        _db.Notifications.Add(new Notification
        {
            Type = "NewBeneficiary",
            Message = "New beneficiary application: " + beneficiary.FullName,
            RelatedEntity = "Beneficiary",
            RelatedId = beneficiary.Id
        });
        // A second save is needed for the notification. If it fails, the beneficiary is already
        // stored without a notification or an audit entry.
        await _db.SaveChangesAsync();

        await _audit.LogAsync("Create", "Beneficiary", beneficiary.Id.ToString(), beneficiary.FullName);
        return CreatedAtAction(nameof(GetOne), new { id = beneficiary.Id }, beneficiary);
    }

    [HttpPut("{id:int}/status")]
    [Authorize(Policy = "Permission:beneficiaries.manage")]
    public async Task<IActionResult> UpdateStatus(int id, UpdateBeneficiaryStatusDto dto)
    {
        var beneficiary = await _db.Beneficiaries.FindAsync(id);
        if (beneficiary == null) return NotFound();

        // Manual status edits are limited to Pending and Approved. If the current status or the
        // requested one is outside those two, the request gets a 409 and nothing changes. For
        // example, Pending to Approved passes, but a beneficiary in any other status cannot be
        // moved here even back to Pending.
        if (beneficiary.Status is not (BeneficiaryStatus.Pending or BeneficiaryStatus.Approved) ||
            dto.Status is not (BeneficiaryStatus.Pending or BeneficiaryStatus.Approved))
        {
            return Conflict(new ProblemDetails
            {
                Title = "Status is controlled by admission and discharge workflows",
                Status = StatusCodes.Status409Conflict
            });
        }

        beneficiary.Status = dto.Status;
        await _db.SaveChangesAsync();
        // The audit detail records only the new status, not the old one.
        await _audit.LogAsync("StatusChange", "Beneficiary", id.ToString(), dto.Status.ToString());
        return Ok(beneficiary);
    }

    [HttpPost("{id:int}/notes")]
    [Authorize(Policy = "Permission:beneficiaries.manage")]
    public async Task<IActionResult> AddNote(int id, AddBeneficiaryNoteDto dto)
    {
        // The existence check avoids loading the entity and makes a missing beneficiary return 404
        // before any note is created.
        var exists = await _db.Beneficiaries.AnyAsync(b => b.Id == id);
        if (!exists) return NotFound();

        var note = new BeneficiaryNote
        {
            BeneficiaryId = id,
            Note = dto.Note,
            CreatedBy = User.Identity?.Name ?? "admin"
        };
        _db.BeneficiaryNotes.Add(note);
        await _db.SaveChangesAsync();
        await _audit.LogAsync("AddNote", "Beneficiary", id.ToString(), "");
        return Ok(note);
    }

    [HttpDelete("{id:int}")]
    [Authorize(Policy = "Permission:beneficiaries.manage")]
    public async Task<IActionResult> Delete(int id)
    {
        var beneficiary = await _db.Beneficiaries.FindAsync(id);
        if (beneficiary == null) return NotFound();
        // Removes the tracked entity. What happens to its notes depends on how the model
        // configures the relationship.
        _db.Beneficiaries.Remove(beneficiary);
        await _db.SaveChangesAsync();
        await _audit.LogAsync("Delete", "Beneficiary", id.ToString(), "");
        return NoContent();
    }

    /// <summary>
    /// Places every workflow error message under the single key "form", so clients get one array of
    /// messages and no per-field entries.
    /// </summary>
    private ActionResult WorkflowValidationProblem(IReadOnlyList<string> errors)
    {
        return BadRequest(new ValidationProblemDetails(new Dictionary<string, string[]>
        {
            ["form"] = errors.ToArray()
        })
        {
            Status = StatusCodes.Status400BadRequest,
            Title = "Admission form validation failed"
        });
    }
}
