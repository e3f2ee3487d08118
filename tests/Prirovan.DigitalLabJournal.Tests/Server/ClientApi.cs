/*
 * Bundles the client's API services around one ApiService that carries the administrator's access
 * token, so server tests go through the same client code the app uses. Login posts the admin
 * credentials, builds an authenticated ApiService, reads the department and the data types, and
 * hands them to the constructor. The helpers then make journals with unique names, columns for a
 * primitive type and a journal with one released version, using the department id and data types
 * captured at login.
 */
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;
using Prirovan.DigitalLabJournal.Client.Infrastructure.ErrorFeedback;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Groups;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRows;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Services;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Violations;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Tests.Server;

/// <summary>The client's 002 API services against the test server, logged in as the administrator.</summary>
internal sealed class ClientApi(ApiService api, Guid departmentId, IReadOnlyList<DataTypeResponse> dataTypes)
{
    /// <summary>
    /// Local midnight of the current day, computed once when the type is first used, so every test
    /// in a run shares the same date.
    /// </summary>
    public static readonly DateTimeOffset Today = new(DateTime.Today);

    /// <summary>
    /// All services share the same ApiService and therefore the same access token.
    /// </summary>
    public JournalsApiService Journals { get; } = new(api, new JournalEndpoints());
    public JournalVersionsApiService Versions { get; } = new(api, new VersionEndpoints());
    public JournalRowsApiService Rows { get; } = new(api, new JournalRowEndpoints());
    public GroupsApiService Groups { get; } = new(api, new GroupEndpoints());
    public ViolationsApiService Violations { get; } = new(api, new ViolationEndpoints());
    public ErrorFeedbackApiService ErrorFeedback { get; } = new(api, new FeedbackEndpoints());
    public Guid DepartmentId => departmentId;

    public static async Task<ClientApi> Login(ServerFactory factory)
    {
        var login = await factory.CreateApiService().Post<LoginCommand, LoginResponse>(new AccountEndpoints().Login(),
            new LoginCommand { Email = ServerFactory.AdminEmail, Password = ServerFactory.AdminPassword });
        var api = factory.CreateApiService(login.Payload.AuthResponse.AccessToken);
        // Single throws unless the server returns exactly one department.
        var department = (await api.Get<List<DepartmentResponse>>(new DepartmentEndpoints().GetAll(includeUsers: false))).Payload.Single();
        // Loaded once so Column can map a PrimitiveDataType to the server's data type id.
        var dataTypes = (await new Client.Infrastructure.DataTypes.DataTypesApiService(api, new DataTypeEndpoints()).GetAll(default)).Payload;
        return new ClientApi(api, department.Id, dataTypes);
    }

    /// <summary>
    /// Takes the first eight hex characters of a GUID: Unique("QM") gives something like
    /// "QM-3f2a9c1b".
    /// </summary>
    public static string Unique(string prefix) => $"{prefix}-{Guid.NewGuid().ToString("N")[..8]}";

    /// <summary>
    /// Fresh name and QM code on every call keep journals from clashing with the server's
    /// uniqueness checks across tests that share one server.
    /// </summary>
    public async Task<JournalResponse> AddJournal() =>
        (await Journals.Add(new AddJournalApiRequest { Name = Unique("Journal"), QMCode = Unique("QM"), DepartmentId = departmentId }, default)).Payload;

    /// <summary>
    /// The column name is the type plus the sort order, so Column(1, String) is named "String1",
    /// the name tests later send with row values. First throws when no data type has that primitive
    /// type, and a null range becomes an empty range request.
    /// </summary>
    public ColumnApiRequest Column(int sortOrder, PrimitiveDataType type, ExpectedValueRangeApiRequest? range = null, bool required = true, int? decimalPlaces = null) => new()
    {
        Name = $"{type}{sortOrder}", SortOrder = sortOrder, DataTypeId = dataTypes.First(d => d.PrimitiveDataType == type).Id,
        IsInputRequired = required, MaxDecimalPlaces = decimalPlaces, ExpectedValueRange = range ?? new()
    };

    /// <summary>A journal with one released version valid from today.</summary>
    public async Task<(JournalResponse Journal, JournalVersionResponse Version)> AddJournalWithVersion(string? cron, params ColumnApiRequest[] columns)
    {
        var journal = await AddJournal();
        // A null cron gives a version without an execution interval.
        var request = new AddJournalVersionApiRequest { JournalId = journal.Id, ValidFrom = Today, ExecutionInterval = cron, Columns = [.. columns] };
        var version = (await Versions.Add(journal.Id, request, default)).Payload;
        // Returns the response of Release rather than the draft from Add, so callers see the
        // released state.
        return (journal, (await Versions.Release(journal.Id, version.Id, default)).Payload);
    }
}
