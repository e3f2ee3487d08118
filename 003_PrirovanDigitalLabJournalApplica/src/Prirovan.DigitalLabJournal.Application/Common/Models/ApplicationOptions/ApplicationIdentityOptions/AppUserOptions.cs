/*
 * Declares AppUserOptions as a sealed class that has no members.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Models.ApplicationOptions.ApplicationIdentityOptions;

public sealed class AppUserOptions;
