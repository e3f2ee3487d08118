namespace Prirovan.DigitalLabJournal.CrossCutting;

public sealed class BinaryLogo
{
}
