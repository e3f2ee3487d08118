/*
 * Subject and body for a mail using the default template; both default to empty strings.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Models.Email;

public sealed class DefaultTemplateEmailModel
{
    public string Subject { get; set; } = string.Empty;
    public string MessageBody { get; set; } = string.Empty;
}
