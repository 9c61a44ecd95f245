/*
 * Money records: a Donation for each gift, a Donor profile kept apart from the donations, and a
 * Receipt issued against one donation. Donors and donations share no key; the tests show that
 * donor totals are matched by email.
 */
namespace DRAROLIO.ORG.Api.Models;

public class Donation
{
    public int Id { get; set; }
    public string DonorName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public decimal Amount { get; set; }
    public string Purpose { get; set; } = string.Empty;
    public bool IsAnonymous { get; set; }
    public DonationStatus Status { get; set; }
    /// <summary>
    /// Both Razorpay ids are nullable, so a donation row can be stored without either of them.
    /// </summary>
    public string? RazorpayOrderId { get; set; }
    public string? RazorpayPaymentId { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}

public class Donor
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public DonorType Type { get; set; }
    public string Email { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public string? Address { get; set; }
    public string? PanOrTaxId { get; set; }
    public bool IsRecurring { get; set; }
    public bool IsMajorDonor { get; set; }
    public string? CommunicationPreference { get; set; }
    public string? Notes { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}

/// <summary>
/// Donation has no list of receipts, so a receipt serializes with its donation without a cycle.
/// </summary>
public class Receipt
{
    public int Id { get; set; }
    public string ReceiptNumber { get; set; } = string.Empty;
    public int DonationId { get; set; }
    /// <summary>
    /// Filled only when the receipt is queried together with its donation; DonationId is the stored
    /// link.
    /// </summary>
    public Donation? Donation { get; set; }
    public string IssuedTo { get; set; } = string.Empty;
    /// <summary>
    /// Kept on the receipt itself rather than read from the donation.
    /// </summary>
    public decimal Amount { get; set; }
    public ReceiptType Type { get; set; }
    public DateTime IssuedAt { get; set; } = DateTime.UtcNow;
}
