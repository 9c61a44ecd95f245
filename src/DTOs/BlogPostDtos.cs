using System.ComponentModel.DataAnnotations;

namespace DRAROLIO.ORG.Api.DTOs;

// 1. For Creating a Post (POST)
public record CreateBlogPostDto(
    [Required(ErrorMessage = "Title is required")]
    [StringLength(200, ErrorMessage = "Title cannot exceed 200 characters")]
    string Title,

    [StringLength(500, ErrorMessage = "Summary cannot exceed 500 characters")]
    string? Summary,

    string? Content,
    string? CoverImageUrl,
    string? Author,
    bool IsPublished = false // Default to draft
);

// 2. For Updating a Post (PUT)
// This has the same rules as Create; the ID comes from the URL.
public record UpdateBlogPostDto(
    [Required(ErrorMessage = "Title is required")]
    [StringLength(200, ErrorMessage = "Title cannot exceed 200 characters")]
    string Title,

    [StringLength(500, ErrorMessage = "Summary cannot exceed 500 characters")]
    string? Summary,

    string? Content,
    string? CoverImageUrl,
    string? Author,
    bool IsPublished
);
