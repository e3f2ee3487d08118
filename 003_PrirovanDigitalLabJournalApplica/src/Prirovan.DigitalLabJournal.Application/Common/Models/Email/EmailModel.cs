/*
 * Declares EmailModel as a sealed class without any members.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Models.Email;

public sealed class EmailModel;
