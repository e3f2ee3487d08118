/*
 * Empty sealed class with no members; its type gives code a handle on the application assembly.
 */
namespace Prirovan.DigitalLabJournal.Application;

public sealed class AssemblyReference;
