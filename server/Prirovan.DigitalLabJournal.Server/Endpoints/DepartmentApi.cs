/*
 * Maps the department list onto DepartmentsManager.
 */
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Server.Web;

namespace Prirovan.DigitalLabJournal.Server.Endpoints;

/// <summary>Routes of <see cref="CrossCutting.Endpoints.DepartmentEndpoints"/>.</summary>
internal static class DepartmentApi
{
    public static IEndpointRouteBuilder MapDepartmentApi(this IEndpointRouteBuilder api)
    {
        // includeUsers is nullable so the query value may be left out, which counts as false;
        // DepartmentEndpoints always sends True or False.
        api.MapGet("departments", (bool? includeUsers, DepartmentsManager manager) => manager.GetAll(includeUsers ?? false).ToHttpResult());

        return api;
    }
}
