namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class HealthEndpoints
{
    public string Get() => "health";
}
