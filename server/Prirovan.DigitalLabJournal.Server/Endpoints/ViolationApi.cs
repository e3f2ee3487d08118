using Prirovan.DigitalLabJournal.Application.Violation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolations;
using Prirovan.DigitalLabJournal.Server.Web;

namespace Prirovan.DigitalLabJournal.Server.Endpoints;

/// <summary>Routes of <see cref="CrossCutting.Endpoints.ViolationEndpoints"/>.</summary>
internal static class ViolationApi
{
    public static IEndpointRouteBuilder MapViolationApi(this IEndpointRouteBuilder api)
    {
        var violations = api.MapGroup("violations");
        violations.MapGet("", (bool? tookCareOf, Guid? versionId, DateTimeOffset? occurrenceAfter, ViolationsManager manager) =>
            manager.GetAll(tookCareOf, versionId, occurrenceAfter).ToHttpResult()).RequireAuthorization("Permissions.Violations.View");
        violations.MapGet("{violationId:guid}", (Guid violationId, ViolationsManager manager) => manager.Get(violationId).ToHttpResult())
            .RequireAuthorization("Permissions.Violations.View");
        violations.MapDelete("{violationId:guid}/reason", (Guid violationId, ViolationsManager manager) => manager.DeleteReason(violationId).ToHttpResult())
            .RequireAuthorization("Permissions.Violations.Edit");
        violations.MapPut("{violationId:guid}/reason", (EditViolationReasonActionApiRequest request, ViolationsManager manager) =>
            manager.EditReasonAction(request).ToHttpResult()).RequireAuthorization("Permissions.Violations.Edit");
        violations.MapPut("reason", (EditViolationsReasonActionApiRequest request, ViolationsManager manager) =>
            manager.EditReasonAction(request).ToHttpResult()).RequireAuthorization("Permissions.Violations.Edit");

        return api;
    }
}
