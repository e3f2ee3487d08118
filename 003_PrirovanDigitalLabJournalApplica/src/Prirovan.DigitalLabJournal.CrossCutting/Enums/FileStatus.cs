namespace Prirovan.DigitalLabJournal.CrossCutting.Enums;

public enum FileStatus
{
}
