/*
 * A DrasalixException subtype that needs a message and adds nothing else.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;

namespace Prirovan.DigitalLabJournal.Application.Exceptions;

public sealed class JournalLockedException : DrasalixException
{
    public JournalLockedException(string errorMessage) : base(errorMessage)
    {
    }
}
