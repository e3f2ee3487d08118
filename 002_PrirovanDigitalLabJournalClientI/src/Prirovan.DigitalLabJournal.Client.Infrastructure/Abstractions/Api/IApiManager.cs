/*
 * Empty marker interface, implemented by the manager classes, with no members.
 */
namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IApiManager;
