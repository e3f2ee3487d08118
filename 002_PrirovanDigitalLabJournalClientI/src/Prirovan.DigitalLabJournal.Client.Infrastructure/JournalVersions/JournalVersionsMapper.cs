/*
 * Converts between journal-version request and response shapes on the client side. Two overloads
 * build a JournalVersionResponse from an add or edit request. They resolve each column's
 * DataTypeId against a supplied list of DataTypeResponse and convert its expected value range
 * through ExpectedValueRangesMapper; the edit overload also stamps a caller-given version index. A
 * third overload turns a displayed version back into an EditJournalVersionApiRequest for given
 * journal and version ids. The last builds a JournalRowResponse from an add-row request with a
 * fresh id and creation time, without any server call.
 */
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Client.Infrastructure.ExpectedValueRanges;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions
{
    public sealed class JournalVersionsMapper
    {
        /// <summary>
        /// Used in both directions: request ranges become a response ExpectedValue, and a response
        /// ExpectedValue becomes a request range.
        /// </summary>
        private readonly ExpectedValueRangesMapper _expectedValueRangesMapper;

        public JournalVersionsMapper(ExpectedValueRangesMapper valueRangesMapper)
        {
            _expectedValueRangesMapper = valueRangesMapper;
        }

        /// <summary>
        /// VersionIndex is left at its default here; only the edit overload sets it.
        /// </summary>
        public JournalVersionResponse Map(AddJournalVersionApiRequest journalVersionRequest, IEnumerable<DataTypeResponse> dataTypes)
        {
            var version = new JournalVersionResponse
            {
                Description = journalVersionRequest.Description,
                ValidFrom = journalVersionRequest.ValidFrom,
                ExecutionInterval = journalVersionRequest.ExecutionInterval,
                PreIntervalNotificationInDays = journalVersionRequest.PreIntervalNotificationInDays,
                RedirectAfterAddRow = journalVersionRequest.RedirectAfterAddRow,
            };

            // Columns are appended in request order; SortOrder is copied as a value and is not
            // used to reorder them.
            foreach (var column in journalVersionRequest.Columns)
            {
                // Linear search per column, so n columns against m data types costs up to n×m
                // comparisons. The first matching Id wins if the list has duplicates, and an
                // unknown DataTypeId leaves DataType at its default value.
                var dataType = dataTypes.FirstOrDefault(o => o.Id.Equals(column.DataTypeId));
                var journalColumn = new JournalColumnResponse
                {
                    Name = column.Name,
                    Description = column.Description,
                    SortOrder = column.SortOrder,
                    TextAlign = column.TextAlign,
                    DisplayFormat = column.DisplayFormat,
                    IsInputRequired = column.IsInputRequired,
                    UseOnlyDefaultValue = column.UseOnlyDefaultValue,
                    DefaultValue = column.DefaultValue,
                    ExampleValue = column.ExampleValue,
                    MaxDecimalPlaces = column.MaxDecimalPlaces,
                    CustomInputRequiredErrormessage = column.CustomInputRequiredErrormessage,
                    ExpectedValue = _expectedValueRangesMapper.Map(column.ExpectedValueRange),
                    DataType = dataType,
                };

                version.Columns.Add(journalColumn);
            }

            return version;
        }

        /// <summary>
        /// Mirrors the add overload field for field, plus VersionIndex taken from the caller; for
        /// example, passing 3 gives a response whose VersionIndex is 3.
        /// </summary>
        public JournalVersionResponse Map(EditJournalVersionApiRequest journalVersionRequest, IEnumerable<DataTypeResponse> dataTypes, int versionIndex)
        {
            var version = new JournalVersionResponse
            {
                Description = journalVersionRequest.Description,
                ValidFrom = journalVersionRequest.ValidFrom,
                ExecutionInterval = journalVersionRequest.ExecutionInterval,
                PreIntervalNotificationInDays = journalVersionRequest.PreIntervalNotificationInDays,
                RedirectAfterAddRow = journalVersionRequest.RedirectAfterAddRow,
                VersionIndex = versionIndex,
            };

            foreach (var column in journalVersionRequest.Columns)
            {
                // Same lookup as the add overload: first matching Id, default value when none
                // matches.
                var dataType = dataTypes.FirstOrDefault(o => o.Id.Equals(column.DataTypeId));
                var journalColumn = new JournalColumnResponse
                {
                    Name = column.Name,
                    Description = column.Description,
                    SortOrder = column.SortOrder,
                    TextAlign = column.TextAlign,
                    DisplayFormat = column.DisplayFormat,
                    IsInputRequired = column.IsInputRequired,
                    UseOnlyDefaultValue = column.UseOnlyDefaultValue,
                    DefaultValue = column.DefaultValue,
                    ExampleValue = column.ExampleValue,
                    MaxDecimalPlaces = column.MaxDecimalPlaces,
                    CustomInputRequiredErrormessage = column.CustomInputRequiredErrormessage,
                    ExpectedValue = _expectedValueRangesMapper.Map(column.ExpectedValueRange),
                    DataType = dataType,
                };

                version.Columns.Add(journalColumn);
            }

            return version;
        }

        /// <summary>
        /// journalId and versionId come from the parameters rather than from the response, and
        /// columns keep the response's order.
        /// </summary>
        public EditJournalVersionApiRequest Map(Guid journalId, Guid versionId, JournalVersionResponse journalVersionResponse)
        {
            var editVersion = new EditJournalVersionApiRequest
            {
                JournalId = journalId,
                VersionId = versionId,
                Description = journalVersionResponse.Description,
                ValidFrom = journalVersionResponse.ValidFrom,
                ExecutionInterval = journalVersionResponse.ExecutionInterval,
                PreIntervalNotificationInDays = journalVersionResponse.PreIntervalNotificationInDays,
                RedirectAfterAddRow = journalVersionResponse.RedirectAfterAddRow,
                ShowLastInsertedRow = journalVersionResponse.ShowLastInsertedRow,
            };

            foreach (var column in journalVersionResponse.Columns)
            {
                // DataTypeId is read through column.DataType.Id, so each column needs its DataType
                // populated before this mapping runs.
                var addColumn = new ColumnApiRequest
                {
                    Name = column.Name,
                    Description = column.Description,
                    SortOrder = column.SortOrder,
                    TextAlign = column.TextAlign,
                    DisplayFormat = column.DisplayFormat,
                    IsInputRequired = column.IsInputRequired,
                    CustomInputRequiredErrormessage = column.CustomInputRequiredErrormessage,
                    DataTypeId = column.DataType.Id,
                    UseOnlyDefaultValue = column.UseOnlyDefaultValue,
                    DefaultValue = column.DefaultValue,
                    ExampleValue = column.ExampleValue,
                    MaxDecimalPlaces = column.MaxDecimalPlaces,
                    ExpectedValueRange = _expectedValueRangesMapper.Map(column.ExpectedValue),
                };

                editVersion.Columns.Add(addColumn);
            }

            return editVersion;
        }

        /// <summary>
        /// The id comes from Guid.NewGuid and CreatedOn from the current UTC time, so two calls
        /// with the same request yield different ids and timestamps.
        /// </summary>
        public JournalRowResponse Map(AddJournalRowApiRequest addJournalRowApiRequest, string creator)
        {
            // The nested AggregatedData initializer has no new, so it sets CreatedByName on the
            // instance JournalRowResponse already holds. That property must therefore be non-null
            // after construction, or this throws a NullReferenceException.
            var journalRow = new JournalRowResponse
            {
                Id = Guid.NewGuid(),
                CreatedOn = DateTimeOffset.UtcNow,
                AggregatedData =
                {
                    CreatedByName = creator
                }
            };

            // Builds a fresh RowValue list that keeps request order and copies only ColumnName and
            // Value; it then replaces whatever Values the new row started with.
            var values = new List<RowValue>();

            foreach (var value in addJournalRowApiRequest.Values)
            {
                values.Add(new RowValue
                {
                    ColumnName = value.ColumnName,
                    Value = value.Value,
                });
            }

            journalRow.Values = values;

            return journalRow;
        }
    }
}
