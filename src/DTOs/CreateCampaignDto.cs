using System.ComponentModel.DataAnnotations;

namespace DRAROLIO.ORG.Api.DTOs;

// For Creating a Campaign (POST)
public record CreateCampaignDto(
    [Required(ErrorMessage = "Campaign title is required")]
    [StringLength(200, ErrorMessage = "Title cannot exceed 200 characters")]
    string Title,

    [StringLength(1000, ErrorMessage = "Description cannot exceed 1000 characters")]
    string? Description,

    string? BannerUrl,

    [Required(ErrorMessage = "Goal amount is required")]
    [Range(0.01, 1000000000.00, ErrorMessage = "Goal amount must be greater than 0")]
    decimal GoalAmount,
    

    string? BeneficiaryGroup,
    

    string? Location,

    [Required(ErrorMessage = "Start date is required")]
    DateTime StartDate,

    DateTime? EndDate
);
