namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class DataTypeEndpoints
{
    public string GetAll() => "datatypes";
}
