/*
 * Sends mail by writing it into a folder instead of over the network, because SmtpClient with a
 * specified pickup directory stores each message as a file. Receivers come from the caller or from
 * "Email:DefaultReceivers", and only the template model is supported.
 */
using System.Net.Mail;
using Prirovan.DigitalLabJournal.Application.Common.Contracts;
using Prirovan.DigitalLabJournal.Application.Common.Models.Email;

namespace Prirovan.DigitalLabJournal.Server.Services;

/// <summary>Writes every mail as an .eml file into the pickup directory named by "Email:PickupDirectory".</summary>
internal sealed class PickupDirectoryEmailService(IConfiguration configuration, IWebHostEnvironment environment, ILogger<PickupDirectoryEmailService> logger) : IEmailService
{
    /// <summary>
    /// A missing receivers section gives an empty list, which SendEmailAsync answers with false.
    /// </summary>
    public Task<bool> SendEmailToDefaultReceiversAsync(DefaultTemplateEmailModel emailModel) =>
        SendEmailAsync(emailModel, configuration.GetSection("Email:DefaultReceivers").Get<string[]>()?
            .Select(address => new EmailAddress { Address = address }).ToList() ?? []);

    public async Task<bool> SendEmailAsync(DefaultTemplateEmailModel emailModel, List<EmailAddress> receivers)
    {
        // Without receivers no file is written, and false tells the caller that nothing was sent.
        if (receivers.Count == 0)
        {
            logger.LogWarning("No receivers for the mail '{Subject}'.", emailModel.Subject);
            return false;
        }

        // The folder is relative to the content root and defaults to "mails"; Path.Combine uses an
        // absolute setting as it is.
        var pickupDirectory = Path.Combine(environment.ContentRootPath, configuration["Email:PickupDirectory"] ?? "mails");
        Directory.CreateDirectory(pickupDirectory);

        // When "Email:From" is unset, the sender falls back to a fixed address.
        using var message = new MailMessage { From = new MailAddress(configuration["Email:From"] ?? "noreply@digitallabjournal.local"), Subject = emailModel.Subject, Body = emailModel.MessageBody };
        receivers.ForEach(receiver => message.To.Add(receiver.Address));

        using var client = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = pickupDirectory };
        await client.SendMailAsync(message);
        return true;
    }

    public Task<bool> SendEmailToDefaultReceiversAsync(EmailModel email) => throw new NotSupportedException();

    public Task<bool> SendEmailAsync(EmailModel emailModel, List<EmailAddress> toEmailAddresses) => throw new NotSupportedException();
}
