/*
 * Translates journal versions and their columns between database objects, API responses and
 * add/edit requests. Map builds read-only responses and sorts columns by SortOrder. Map with a
 * journal id and MapPreparedAdd pre-fill the add form, either from an existing version or with one
 * default column. MapCreate and MapEdit write request data into database objects obtained from
 * repository GetInstance calls, and MapRelease stamps a version as released. Expected-value ranges
 * go through ExpectedValueRangeMapper, and data types and stored ranges in responses go through
 * DataTypeMapper.
 */
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.ExpectedValueRange;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions;

public sealed class JournalVersionMapper
{
    private readonly DataTypeMapper _mapper;
    private readonly ExpectedValueRangeMapper _expectedValueRangeMapper;

    public JournalVersionMapper(DataTypeMapper mapper, ExpectedValueRangeMapper expectedValueRangeMapper)
    {
        _mapper = mapper;
        _expectedValueRangeMapper = expectedValueRangeMapper;
    }

    /// <summary>
    /// Each version is paired with the first creator whose Id equals its ReleasedById. If no
    /// creator matches, the releaser is null and the response gets an empty ReleasedByName.
    /// </summary>
    public List<JournalVersionResponse> Map(IReadOnlyList<IJournalVersionDbObject> versions, IReadOnlyList<IUserDbObjecct> creators) =>
        versions.Select(li => Map(li, creators.FirstOrDefault(o => o.Id.Equals(li.ReleasedById)!))).ToList();

    /// <summary>
    /// Columns are mapped and then ordered by SortOrder, so the response order does not depend on
    /// the order in which they are stored.
    /// </summary>
    public JournalVersionResponse Map(IJournalVersionDbObject version, IUserDbObjecct? releaser) =>
        new()
        {
            Id = version.Id.Value, VersionIndex = version.VersionIndex, Description = version.Description,
            ExecutionInterval = version.ExecutionInterval, ValidFrom = version.ValidFrom,
            PreIntervalNotificationInDays = version.PreIntervalNotificationInDays,
            RedirectAfterAddRow = version.RedirectAfterAddRow, ShowLastInsertedRow = version.ShowLastInsertedRow,
            ReleasedById = version.ReleasedById, ReleasedOn = version.ReleasedOn,
            Columns = version.Columns.Select(Map).OrderBy(o => o.SortOrder).ToList(),
            AggregatedData = { ReleasedByName = releaser?.FullName ?? string.Empty }
        };

    public List<JournalColumnResponse> Map(IReadOnlyList<IJournalColumnDbObject> columns) =>
        columns.Select(Map).ToList();

    public JournalColumnResponse Map(IJournalColumnDbObject column) =>
        new()
        {
            Id = column.Id.Value, Name = column.Name, Description = column.Description,
            SortOrder = column.SortOrder, DisplayFormat = column.DisplayFormat, TextAlign = column.TextAlign,
            IsInputRequired = column.IsInputRequired, CustomInputRequiredErrormessage = column.CustomInputRequiredErrormessage,
            DataType = _mapper.Map(column.DataType), ExpectedValue = _mapper.Map(column.ExpectedValueRange),
            UseOnlyDefaultValue = column.UseOnlyDefaultValue, DefaultValue = column.DefaultValue,
            ExampleValue = column.ExampleValue, MaxDecimalPlaces = column.MaxDecimalPlaces
        };

    /// <summary>
    /// Pre-fills an add request for a new version of the journal. With no prior version, the
    /// request holds one default column if a string data type is supplied, and no columns
    /// otherwise. With a prior version, its settings and columns are copied, but ids and release
    /// data are not.
    /// </summary>
    public AddJournalVersionApiRequest Map(IJournalVersionDbObject? version, Guid journalId, IDataTypeDbObject? stringDataType)
    {
        var data = new AddJournalVersionApiRequest { JournalId = journalId };

        if (version is null)
        {
            if (stringDataType is not null)
            {
                var defaultStringColumn = GetDefaultStringColumn(stringDataType.Id.Value);
                data.Columns.Add(defaultStringColumn);
            }

            return data;
        }

        // ValidFrom is always null in the copy and is never taken from the prior version.
        DateTimeOffset? validFrom = null;

        data.Description = version.Description;
        data.ValidFrom = validFrom;
        data.ExecutionInterval = version.ExecutionInterval;
        data.PreIntervalNotificationInDays = version.PreIntervalNotificationInDays;
        data.RedirectAfterAddRow = version.RedirectAfterAddRow;
        data.ShowLastInsertedRow = version.ShowLastInsertedRow;
        data.Columns = version.Columns.Select(MapPreparedAdd).OrderBy(o => o.SortOrder).ToList();

        return data;
    }

    /// <summary>
    /// Builds a column named "Task Done?" with the fixed value "Yes" in sort slot 1, centred, and
    /// not required.
    /// </summary>
    public ColumnApiRequest GetDefaultStringColumn(Guid dataTypeId) =>
        new()
        {
            Name = "Task Done?", IsInputRequired = false, DataTypeId = dataTypeId, DefaultValue = "Yes",
            SortOrder = 1, UseOnlyDefaultValue = true,
            TextAlign = Database.Abstractions.Enums.TextAlign.Center
        };

    public ColumnApiRequest MapPreparedAdd(IJournalColumnDbObject column) =>
        new()
        {
            Name = column.Name, Description = column.Description, SortOrder = column.SortOrder,
            DisplayFormat = column.DisplayFormat, TextAlign = column.TextAlign,
            IsInputRequired = column.IsInputRequired, CustomInputRequiredErrormessage = column.CustomInputRequiredErrormessage,
            DataTypeId = column.DataTypeId, UseOnlyDefaultValue = column.UseOnlyDefaultValue,
            DefaultValue = column.DefaultValue, ExampleValue = column.ExampleValue,
            MaxDecimalPlaces = column.MaxDecimalPlaces, ExpectedValueRange = Map(column.ExpectedValueRange)
        };

    /// <summary>
    /// A null range gives a request with type None and all values null. Otherwise every value is
    /// copied, and the type is derived from the stored object by ExpectedValueRangeMapper.
    /// </summary>
    private ExpectedValueRangeApiRequest Map(Database.Abstractions.Journals.Dbo.IExpectedValueRangeDbObject? valueRangeDbObject)
    {
        var data = new ExpectedValueRangeApiRequest();
        if (valueRangeDbObject is null)
        {
            return data;
        }

        data.DecimalValue = valueRangeDbObject.DecimalValue;
        data.LowerTolerance = valueRangeDbObject.LowerTolerance;
        data.UpperTolerance = valueRangeDbObject.UpperTolerance;
        data.MinValue = valueRangeDbObject.MinValue;
        data.MaxValue = valueRangeDbObject.MaxValue;
        data.Regex = valueRangeDbObject.Regex;
        data.ExpectedValueRangeType = _expectedValueRangeMapper.GetExpectedValueRangeType(valueRangeDbObject);

        return data;
    }

    /// <summary>
    /// Builds a new version from a fresh repository instance. The caller supplies versionIndex.
    /// Optional strings are trimmed, and null stays null. Each column gets its own new column
    /// object and range object.
    /// </summary>
    public IJournalVersionDbObject MapCreate(IJournalVersionRepository versionFactory,
        IJournalColumnRepository columnFactory, IExpectedValueRangeRepository expectedValueRangeFactory,
        AddJournalVersionApiRequest addJournalVersionRequest, int versionIndex)
    {
        var version = versionFactory.GetInstance();
        version.JournalId = addJournalVersionRequest.JournalId;
        version.Description = addJournalVersionRequest.Description?.Trim();
        version.ValidFrom = addJournalVersionRequest.ValidFrom;
        version.ExecutionInterval = addJournalVersionRequest.ExecutionInterval?.Trim();
        version.PreIntervalNotificationInDays = addJournalVersionRequest.PreIntervalNotificationInDays;
        version.RedirectAfterAddRow = addJournalVersionRequest.RedirectAfterAddRow;
        version.ShowLastInsertedRow = addJournalVersionRequest.ShowLastInsertedRow;
        version.VersionIndex = versionIndex;

        // ToList builds every column before any is added to version.Columns.
        foreach (var column in addJournalVersionRequest.Columns
                     .Select(column => MapCreate(columnFactory, expectedValueRangeFactory, column)).ToList())
        {
            version.Columns.Add(column);
        }

        return version;
    }

    /// <summary>
    /// Name is trimmed without a null check, so a request column must carry a name. DefaultValue
    /// and ExampleValue are copied without trimming.
    /// </summary>
    private IJournalColumnDbObject MapCreate(IJournalColumnRepository columnFactory,
        IExpectedValueRangeRepository expectedValueRangeFactory, ColumnApiRequest columnRequest)
    {
        var column = columnFactory.GetInstance();
        column.Name = columnRequest.Name.Trim();
        column.Description = columnRequest.Description?.Trim();
        column.SortOrder = columnRequest.SortOrder;
        column.DisplayFormat = columnRequest.DisplayFormat?.Trim();
        column.TextAlign = columnRequest.TextAlign;
        column.IsInputRequired = columnRequest.IsInputRequired;
        column.CustomInputRequiredErrormessage = columnRequest.CustomInputRequiredErrormessage?.Trim();
        column.DataTypeId = columnRequest.DataTypeId;
        column.UseOnlyDefaultValue = columnRequest.UseOnlyDefaultValue;
        column.DefaultValue = columnRequest.DefaultValue;
        column.ExampleValue = columnRequest.ExampleValue;
        column.MaxDecimalPlaces = columnRequest.MaxDecimalPlaces;
        column.ExpectedValueRange = _expectedValueRangeMapper.MapCreate(expectedValueRangeFactory, columnRequest.ExpectedValueRange);
        return column;
    }

    /// <summary>
    /// Changes the given version in place and returns the same instance. JournalId and VersionIndex
    /// are left as they are.
    /// </summary>
    public IJournalVersionDbObject MapEdit(IJournalVersionDbObject version, IJournalColumnRepository columnFactory,
        IExpectedValueRangeRepository expectedValueRangeFactory,
        EditJournalVersionApiRequest editJournalVersionRequest)
    {
        version.Description = editJournalVersionRequest.Description?.Trim();
        version.ValidFrom = editJournalVersionRequest.ValidFrom;
        version.ExecutionInterval = editJournalVersionRequest.ExecutionInterval?.Trim();
        version.PreIntervalNotificationInDays = editJournalVersionRequest.PreIntervalNotificationInDays;
        version.ShowLastInsertedRow = editJournalVersionRequest.ShowLastInsertedRow;
        version.RedirectAfterAddRow = editJournalVersionRequest.RedirectAfterAddRow;

        // Clearing the release stamp makes an edited version unreleased again, so it has to pass
        // through MapRelease once more.
        version.ReleasedById = null;
        version.ReleasedOn = null;

        // Columns are not matched by id. Every existing column is removed and replaced by new
        // instances built from the request.
        version.Columns.Clear();
        foreach (var column in editJournalVersionRequest.Columns.Select(column => MapCreate(columnFactory, expectedValueRangeFactory, column)).ToList())
        {
            version.Columns.Add(column);
        }

        return version;
    }

    /// <summary>
    /// Sets the release time and releaser on the given instance and returns it.
    /// </summary>
    public IJournalVersionDbObject MapRelease(IJournalVersionDbObject version, DateTimeOffset releasedOn, Guid releasedByUserId)
    {
        version.ReleasedOn = releasedOn;
        version.ReleasedById = releasedByUserId;

        // An existing ValidFrom is kept. Otherwise releasedOn.Date gives midnight of that calendar
        // day as a DateTime of unspecified kind, and converting it back to DateTimeOffset applies
        // the server's local offset, not the offset of releasedOn.
        if (!version.ValidFrom.HasValue)
        {
            version.ValidFrom = releasedOn.Date;
        }

        return version;
    }
}
