namespace Prirovan.DigitalLabJournal.CrossCutting.Enums;

/// <summary>Where uploaded files are kept: a local folder the server serves, or an Azure blob container.</summary>
public enum StorageTypes
{
    OnPremises = 0,
    Azure = 1
}
