/*
 * Declares asynchronous reads and creates for a beneficiary's admission and discharge records,
 * plus a case-file read; every call takes the beneficiary id and a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using DRAROLIO.ORG.Api.DTOs;

namespace DRAROLIO.ORG.Api.Services;

public interface IBeneficiaryWorkflowService
{
    Task<BeneficiaryAdmissionResponse> GetAdmissionAsync(int beneficiaryId, int admissionId, CancellationToken cancellationToken);

    Task<BeneficiaryDischargeResponse> GetDischargeAsync(int beneficiaryId, int dischargeId, CancellationToken cancellationToken);

    /// <summary>
    /// Needs no record id, unlike the admission and discharge reads.
    /// </summary>
    Task<BeneficiaryCaseFileResponse> GetCaseFileAsync(int beneficiaryId, CancellationToken cancellationToken);

    Task<BeneficiaryAdmissionResponse> CreateAdmissionAsync(int beneficiaryId, CreateBeneficiaryAdmissionRequest request, CancellationToken cancellationToken);

    Task<BeneficiaryDischargeResponse> CreateDischargeAsync(int beneficiaryId, CreateBeneficiaryDischargeRequest request, CancellationToken cancellationToken);
}
