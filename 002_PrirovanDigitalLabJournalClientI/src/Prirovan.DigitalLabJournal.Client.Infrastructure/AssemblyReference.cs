/*
 * Empty sealed class with no members, usable through its type to reach this assembly.
 */
namespace Prirovan.DigitalLabJournal.Client.Infrastructure;

public sealed class AssemblyReference;
