/*
 * Empty sealed class with no members; its type gives code a handle on this assembly.
 */
namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions;

public sealed class AssemblyReference;
