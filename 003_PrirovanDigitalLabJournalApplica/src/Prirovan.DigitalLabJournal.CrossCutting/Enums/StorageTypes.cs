namespace Prirovan.DigitalLabJournal.CrossCutting.Enums;

public enum StorageTypes
{
}
