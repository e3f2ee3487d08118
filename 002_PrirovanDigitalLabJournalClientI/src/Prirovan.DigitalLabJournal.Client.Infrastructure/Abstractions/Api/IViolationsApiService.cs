/*
 * Contract for violations. They can be listed with three optional filters: the tookCareOf flag, a
 * version id and an occurrence time. They can be fetched by id. A violation's reason can be
 * removed, set on one violation, or set on several violations in one call, which returns all the
 * edited violations.
 */
using Prirovan.DigitalLabJournal.Application.Violation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolations;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IViolationsApiService
{
    Task<ApiResponseWrapper<List<ViolationResponse>>> GetAll(bool? tookCareOf, Guid? versionId, DateTimeOffset? occurrenceAfter, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<ViolationResponse>> Get(Guid violationId, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<ViolationResponse>> DeleteReason(Guid violationId, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<ViolationResponse>> EditReason(EditViolationReasonActionApiRequest apiRequest, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<IEnumerable<ViolationResponse>>> EditGroupReasons(EditViolationsReasonActionApiRequest apiRequest, CancellationToken cancellationToken);
}
