/*
 * Empty marker interface with no members, used only by type.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Validation;

public interface IServerSideValidation;
