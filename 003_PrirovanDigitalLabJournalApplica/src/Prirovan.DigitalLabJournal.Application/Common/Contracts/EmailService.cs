/*
 * Contract for sending emails, templated or plain, either to the default receivers or to a given
 * address list. Each call reports success as a bool.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts;

using Common.Models.Email;

public interface IEmailService
{
    Task<bool> SendEmailToDefaultReceiversAsync(DefaultTemplateEmailModel emailModel);

    Task<bool> SendEmailAsync(DefaultTemplateEmailModel emailModel, List<EmailAddress> receivers);

    Task<bool> SendEmailToDefaultReceiversAsync(EmailModel email);

    Task<bool> SendEmailAsync(EmailModel emailModel, List<EmailAddress> toEmailAddresses);
}
