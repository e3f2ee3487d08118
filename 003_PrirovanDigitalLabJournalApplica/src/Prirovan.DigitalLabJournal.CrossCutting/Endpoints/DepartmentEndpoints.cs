/*
 * Builds the relative route for listing departments; the flag is always sent, interpolated as True
 * or False.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class DepartmentEndpoints
{
    public string GetAll(bool includeUsers) => $"departments?includeUsers={includeUsers}";
}
