namespace Prirovan.DigitalLabJournal.Client;

public partial class _Imports
{
}
