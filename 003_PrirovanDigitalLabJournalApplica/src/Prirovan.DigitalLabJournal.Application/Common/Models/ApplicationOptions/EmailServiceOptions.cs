/*
 * Declares EmailServiceOptions as a sealed class that has no members.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Models.ApplicationOptions;

public sealed class EmailServiceOptions;
