/*
 * Describes an API error: title, status code, message, inner exception text, and optional
 * validation errors that each give a field name with a reason.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting;

public sealed class ApiErrorResponse
{
    public string? Title { get; set; }
    public int Status { get; set; }
    public string? ErrorMessage { get; set; }
    public string? InnerException { get; set; }
    public List<ValidationError>? ValidationErrors { get; set; }

    public sealed class ValidationError
    {
        public string Name { get; set; } = string.Empty;
        public string Reason { get; set; } = string.Empty;
    }
}
