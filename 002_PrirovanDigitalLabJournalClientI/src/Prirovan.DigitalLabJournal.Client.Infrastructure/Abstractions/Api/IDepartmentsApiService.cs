/*
 * Contract for fetching all departments, with a flag asking the API to include each department's
 * users.
 */
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IDepartmentsApiService
{
    Task<ApiResponseWrapper<List<DepartmentResponse>>> GetAll(bool includeUsers, CancellationToken cancellationToken);
}
