namespace Prirovan.DigitalLabJournal.CrossCutting.Enums;

/// <summary>Where uploaded files are kept; the server stores them in a local folder it serves.</summary>
public enum StorageTypes
{
    OnPremises = 0
}
