using DRAROLIO.ORG.Api.Models;

namespace DRAROLIO.ORG.Api.DTOs;

/// <summary>
/// Amount is in rupees.
/// </summary>
public record CreateDonationDto(
    string DonorName,
    string Email,
    string Phone,
    decimal Amount,
    string? Purpose,
    bool IsAnonymous
);

/// <summary>
/// What the payment checkout hands back after a payment, to be verified against the stored order.
/// </summary>
public record ConfirmDonationDto(
    int DonationId,
    string RazorpayOrderId,
    string RazorpayPaymentId,
    string RazorpaySignature
);

/// <summary>
/// The organisation's details printed on a receipt.
/// </summary>
public record ReceiptOrganizationResponse(
    string Name,
    string Address,
    string Email,
    string Phone,
    string RegistrationNumber
);

public record CreateDonorDto(
    string Name,
    DonorType Type,
    string Email,
    string? Phone,
    string? Address,
    string? PanOrTaxId,
    bool IsRecurring,
    bool IsMajorDonor,
    string? CommunicationPreference,
    string? Notes
);
