/*
 * Supplies the relative route for listing changelogs.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class ChangelogsEndpoints
{
    public string GetAll() => "changelogs";
}
