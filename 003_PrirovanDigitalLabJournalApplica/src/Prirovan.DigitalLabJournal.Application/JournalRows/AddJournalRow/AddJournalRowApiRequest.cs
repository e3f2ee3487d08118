/*
 * Defines the request that adds a row of values to one version of a journal, and two
 * FluentValidation validators for it. Create builds a request with one null value per given
 * column. The basic validator checks that the ids and the value list are present and runs a value
 * validator on each entry. The server validator adds database checks: its JournalId rules load the
 * journal and its last active version into fields. Only when both of those rules pass does
 * ValidateVersion run, and it reads those fields through a fixed sequence of stages that stops at
 * the first stage that fails.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Validation;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.ExpectedValueRange;
using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.CrossCutting.Crones;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Extensions;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;

namespace Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow
{
    public sealed record AddJournalRowApiRequest
    {
        public Guid JournalId
        { get; set; }

        public Guid VersionId
        { get; set; }

        public List<RowValueApiRequest> Values
        { get; set; }

        public AddJournalRowApiRequest()
        {
            Values = new List<RowValueApiRequest>();
        }

        /// <summary>
        /// Produces a blank row template: each column contributes one entry holding its name and a
        /// null value, in the order the columns are given.
        /// </summary>
        public static AddJournalRowApiRequest Create(List<JournalColumnResponse> columns, Guid journalId, Guid versionId)
        {
            var rowApiRequest = new AddJournalRowApiRequest();
            rowApiRequest.JournalId =  journalId;
            rowApiRequest.VersionId = versionId;
            foreach(var col in columns)
            {
                rowApiRequest.Values.Add(new RowValueApiRequest()
                {
                    ColumnName = col.Name,
                    Value = null
                });
            }
            return rowApiRequest;
        }
    }
    /// <summary>
    /// Checks that need no database access: both ids must be non-empty, the value list must have
    /// entries, and each entry goes through its own validator.
    /// </summary>
    public class AddJournalRowBasicValidator : AbstractValidator<AddJournalRowApiRequest>
    {
        public AddJournalRowBasicValidator(IStringLocalizer<AddJournalRowApiRequest> localizer)
        {
            this.RuleFor(v => v.JournalId)
                .NotEmpty()
                    .WithMessage(localizer["Please choose a {PropertyName}"])
                    .WithName(localizer["journal"]);

            this.RuleFor(v => v.VersionId)
                .NotEmpty()
                    .WithMessage(localizer["Please choose a {PropertyName}"])
                    .WithName(localizer["version"]);

            this.RuleFor(v => v.Values)
                .NotEmpty()
                    .WithMessage(localizer["Please enter {PropertyName}"])
                    .WithName(localizer["rows"]);

            // Rejects list entries that are themselves null or empty, checked apart from the entry
            // validator below.
            this.RuleForEach(v => v.Values)
                .NotEmpty()
                    .WithMessage(localizer["Please make sure {PropertyName} has value"])
                    .WithName(localizer["rows"]);

            this.RuleForEach(v => v.Values)
                .SetValidator(new AddJournalRowValueBasicValidator(localizer));
        }
    }

    /// <summary>
    /// Extends the basic rules with checks against the stored journal, its active version, the row
    /// timing schedule and each column's definition.
    /// </summary>
    public sealed class AddJournalRowServerValidator : AddJournalRowBasicValidator, IServerSideValidation
    {
        private readonly IStringLocalizer<AddJournalRowApiRequest> _localizer;
        private readonly IJournalServiceLocator _journalServiceLocator;
        private readonly Convertor _convertor;
        private readonly DecimalConvertor _decimalConvertor;
        private readonly ExpectedValueRangeMapper _expectedValueRangeMapper;
        private readonly CronesManager _cronesManager;

        /// <summary>
        /// Filled in by the JournalId rules during validation and read by the later checks, so
        /// those checks depend on the JournalId rules running first.
        /// </summary>
        private IJournalDbObject _journal;
        private IJournalVersionDbObject _versionDbObject;
        /// <summary>
        /// Taken once when the validator is built, so the active-version lookup and the
        /// execution-interval check both use the same instant.
        /// </summary>
        private readonly DateTimeOffset _currentTime;
        public AddJournalRowServerValidator(IStringLocalizer<AddJournalRowApiRequest> localizer, IJournalServiceLocator journalServiceLocator, Convertor convertor, DecimalConvertor decimalConvertor, ExpectedValueRangeMapper expectedValueRangeMapper, CronesManager cronesManager) : base(localizer)
        {
            this._localizer = localizer;
            this._journalServiceLocator = journalServiceLocator;
            this._convertor = convertor;
            _decimalConvertor = decimalConvertor;
            this._expectedValueRangeMapper = expectedValueRangeMapper;
            this._cronesManager = cronesManager;
            this._currentTime = DateTimeOffset.Now;

            // A journal that is not found counts as not locked and passes this rule, so the locked
            // message only reads _journal when it was found; a missing journal then fails the
            // active-version rule.
            this.RuleFor(v => v.JournalId)
                .Must(v => !GetAndCheckJournalIsLocked(v))
                    .WithMessage(v => localizer["Journal '{0}' (QM-Code: '{1}', ID: '{2}') is locked", _journal.Name, _journal.QMCode, _journal.Id])
                    .WithName(v => localizer["Journal with ID '{PropertyValue}' was not found"])
                .Must(v => GetAndCheckJournalHasLatestVersion(v))
                    .WithMessage(v => localizer["There is no active version for journal '{PropertyValue}'"])
                    .WithName(v => localizer["Journal with ID '{PropertyValue}' was not found"])
                .DependentRules(() =>
                {
                    // Runs only if every JournalId rule passed, which ensures _versionDbObject is
                    // not null inside ValidateVersion.
                    this.RuleFor(v => v).Custom((rowApiRequest, context) =>
                    {
                        ValidateVersion(rowApiRequest, context);
                    });
                });
        }

        /// <summary>
        /// Stores the loaded journal as a side effect so the failure message and later checks can
        /// use its name, QM code and id.
        /// </summary>
        private bool GetAndCheckJournalIsLocked(Guid id)
        {
            this._journal =  this._journalServiceLocator.JournalRepository.Get(id);
            return _journal?.IsLocked == true;
        }

        /// <summary>
        /// Stores the version found for the captured time; null means the journal has no active
        /// version and the rule fails.
        /// </summary>
        private bool GetAndCheckJournalHasLatestVersion(Guid id)
        {
            _versionDbObject = this._journalServiceLocator.JournalVersionRepository.GetLastActiveVersionOfJournal(id, this._currentTime);
            return _versionDbObject != null;
        }

        /// <summary>
        /// Order matters: the column checks assume the request targets the active version, and the
        /// per-column checks assume the value count already matches the version's column count.
        /// </summary>
        private void ValidateVersion(AddJournalRowApiRequest rowRequest, ValidationContext<AddJournalRowApiRequest> context)
        {
            if(!ValidateVersionIsActiveVersion(rowRequest.VersionId, context))
            {
                return;
            }

            if(!ValidateExecutionInterval(context))
            {
                return;
            }

            if(!ValidateColumnsCount(rowRequest.Values.Count, context))
            {
                return;
            }

            ValidateColumnsValidity(rowRequest.Values, context);
        }

        /// <summary>
        /// The request must name exactly the last active version; any other id, even a valid older
        /// version of the same journal, is rejected with the latest index and id in the message.
        /// </summary>
        private bool ValidateVersionIsActiveVersion(Guid versionId, ValidationContext<AddJournalRowApiRequest> context)
        {
            var requestedVersion = this._versionDbObject.Id.Value == versionId;
            if(!requestedVersion)
            {
                context.AddFailure(nameof(AddJournalRowApiRequest.VersionId), _localizer["The latest version for Journal '{0}' (QM-Code: '{1}', ID: '{2}') is version {3} (ID: '{4}'). You are trying to add a row to an older version with ID {5}", _journal.Name, _journal.QMCode, _journal.Id, _versionDbObject.VersionIndex, _versionDbObject.Id, versionId]);
                return false;
            }
            return requestedVersion;
        }

        /// <summary>
        /// Compares counts only; whether the names match is checked per column afterwards.
        /// </summary>
        private bool ValidateColumnsCount(int columnCount, ValidationContext<AddJournalRowApiRequest> context)
        {
            var countValid = this._versionDbObject.Columns.Count == columnCount;
            if (!countValid)
            {
                context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Columns count should be {0}. ({1} column entered)", _versionDbObject.Columns.Count, columnCount]);
                return false;
            }
            return countValid;
        }

        /// <summary>
        /// Walks the version's columns, not the request values, and adds at most one failure per
        /// column because each failure moves on to the next column.
        /// </summary>
        private void ValidateColumnsValidity(List<RowValueApiRequest> request, ValidationContext<AddJournalRowApiRequest> context)
        {
            int minIntValue = int.MinValue;
            int maxIntValue = int.MaxValue;

            foreach (var column in this._versionDbObject.Columns.ToList())
            {
                // Column names match case-sensitively and the first matching entry wins; with the
                // count already equal, a misspelled name shows up here as an uninitiated column.
                var requestedColumn = request.FirstOrDefault(o => o.ColumnName.Equals(column.Name));

                if (requestedColumn == null)
                {
                    context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Column '{0}' is not initiated", column.Name]);
                    continue;
                }

                // Fixed-value columns accept only their default and skip every later check; a null
                // default demands a null value.
                if (column.UseOnlyDefaultValue)
                {
                    if ((column.DefaultValue == null))
                    {
                        if ((requestedColumn.Value != null))
                        {
                            context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Value for Column '{0}' should be null same as default value.", column.Name]);
                            continue;
                        }
                    }
                    else
                    {
                        // Compared case-insensitively as text, e.g. default "OK" accepts "ok"; a
                        // null value becomes null here and fails against a non-null default.
                        if (!(column.DefaultValue.ToLower() == requestedColumn.Value?.ToString()?.ToLower()))
                        {
                            context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Value for Column '{0}' should be '{1}' same as default value.", column.Name, column.DefaultValue]);
                            continue;
                        }
                    }

                    continue;
                }
                else if (column.IsInputRequired && requestedColumn.Value == null)
                {
                    context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Column '{0}' is required", column.Name]);
                    continue;
                }

                // An optional column left null is accepted without type or range checks.
                if (requestedColumn.Value == null)
                {
                    continue;
                }

                // Later parsing depends on this check: Int32.Parse and ConvertToDecimal run only
                // on values that passed it.
                if (!this._convertor.TryConvertValueToPrimitiveDataType(requestedColumn.Value, column.ColumnPrimitiveDataType))
                {
                    context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Value '{0}' for Column '{1}' is not convertible to type: '{2}'", requestedColumn.Value, column.Name, column.ColumnPrimitiveDataType]);
                    continue;
                }

                // Stays None when the column has no range, which turns off every range branch
                // below.
                var expectedValueRangeType = ExpectedValueRangeType.None;
                if(column.ExpectedValueRange != null)
                {
                    expectedValueRangeType = this._expectedValueRangeMapper.GetExpectedValueRangeType(column.ExpectedValueRange);
                }

                if (column.ColumnPrimitiveDataType == PrimitiveDataType.Integer)
                {
                    // Parses the value's text form, which the convertibility check has already
                    // accepted as an integer.
                    var requestedValue = Int32.Parse(requestedColumn.Value.ToString());

                    if(column.ExpectedValueRange != null && expectedValueRangeType == ExpectedValueRangeType.MinMax)
                    {
                        // Bounds are inclusive because only strictly smaller or larger values
                        // fail: with min 5 and max 10, 5 and 10 pass while 4 and 11 fail, and a
                        // min failure skips the max check.
                        if(column.ExpectedValueRange.MinValue != null && column.ExpectedValueRange.MinValue >= minIntValue)
                        {
                            var min = Convert.ToInt32(column.ExpectedValueRange.MinValue.Value);
                            if (requestedValue < min)
                            {
                                context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Value '{0}' should be greater than '{1}'.", requestedValue, min]);
                                continue;
                            }
                        }
                    
                        if (column.ExpectedValueRange.MaxValue != null && column.ExpectedValueRange.MaxValue <= maxIntValue)
                        {
                            var max = Convert.ToInt32(column.ExpectedValueRange.MaxValue.Value);
                            if (requestedValue > max)
                            {
                                context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Value '{0}' should be less than '{1}'.", requestedValue, max]);
                                continue;
                            }
                        }
                    }

                    continue;
                }

                if (column.ColumnPrimitiveDataType == PrimitiveDataType.Decimal)
                {
                    {
                        // Decimal columns check, in order, the number of decimal places, min/max
                        // bounds and tolerance bounds, stopping at the first failure.
                        var requestedValue = this._decimalConvertor.ConvertToDecimal(requestedColumn.Value);
                        var decimalPlaces = requestedValue.GetDecimalPlaces();
                        // A null MaxDecimalPlaces means no limit; with a limit of 2, a value of
                        // 1.234 has three places and fails.
                        if (column.MaxDecimalPlaces != null && decimalPlaces > column.MaxDecimalPlaces)
                        {
                            context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["'{0}' should have maximum '{2}' decimal point.", requestedColumn.Value, column.Name, column.MaxDecimalPlaces]);
                            continue;
                        }

                        // Inclusive bounds as for integers, compared directly as decimals without
                        // rounding.
                        if (column.ExpectedValueRange != null && expectedValueRangeType == ExpectedValueRangeType.MinMax)
                        {
                            if (column.ExpectedValueRange.MinValue != null && requestedValue < column.ExpectedValueRange.MinValue)
                            {
                                context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Value '{0}' should be greater than '{1}'.", requestedValue, column.ExpectedValueRange.MinValue]);
                                continue;
                            }

                            if (column.ExpectedValueRange.MaxValue != null && requestedValue > column.ExpectedValueRange.MaxValue)
                            {
                                context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Value '{0}' should be less than '{1}'.", requestedValue, column.ExpectedValueRange.MaxValue]);
                                continue;
                            }
                        }

                        // Tolerances are taken as absolute values, so their sign does not matter:
                        // expected 10 with lower tolerance -0.5 or 0.5 and upper 0.2 accepts 9.5
                        // through 10.2 inclusive, and 10.3 fails.
                        if (column.ExpectedValueRange != null && expectedValueRangeType == ExpectedValueRangeType.ExpectedValueWithTolerance)
                        {
                            // Each side is checked only when both the expected value and that
                            // side's tolerance are set, so a missing tolerance leaves that side
                            // open.
                            if (column.ExpectedValueRange.DecimalValue != null && column.ExpectedValueRange.LowerTolerance != null)
                            {
                                var lowerTolerance = (decimal)column.ExpectedValueRange.DecimalValue - Math.Abs(((decimal)column.ExpectedValueRange.LowerTolerance));
                                if (lowerTolerance > requestedValue)
                                {
                                    context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Value '{0}' should be greater than '{1}'.", requestedValue, lowerTolerance]);
                                    continue;
                                }
                            }

                            if (column.ExpectedValueRange.DecimalValue != null && column.ExpectedValueRange.UpperTolerance != null)
                            {
                                var upperTolerance = (decimal)column.ExpectedValueRange.DecimalValue + Math.Abs(((decimal)column.ExpectedValueRange.UpperTolerance));
                                if (upperTolerance < requestedValue)
                                {
                                    context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["Value '{0}' should be less than '{1}'.", requestedValue, upperTolerance]);
                                    continue;
                                }
                            }
                        }

                        continue;
                    }
                }

                // Only string columns whose range is a regular expression get a pattern check;
                // other types and range kinds end the loop iteration with no further checks.
                if (column.ColumnPrimitiveDataType == PrimitiveDataType.String && expectedValueRangeType == ExpectedValueRangeType.RegularExpression)
                {
                    // A missing or blank pattern, or a blank value, is accepted without matching.
                    if(column.ExpectedValueRange == null || string.IsNullOrWhiteSpace(column.ExpectedValueRange.Regex))
                    {
                        continue;
                    }

                    var stringValue = requestedColumn.Value.ToString();
                    if (string.IsNullOrWhiteSpace(stringValue))
                    {
                        continue;
                    }

                    // Regex.IsMatch succeeds on a match anywhere in the text unless the pattern is
                    // anchored, so a pattern of \d+ accepts "ab12".
                    if (!System.Text.RegularExpressions.Regex.IsMatch(stringValue, column.ExpectedValueRange.Regex))
                    {
                        context.AddFailure(nameof(AddJournalRowApiRequest.Values), _localizer["'{0}' should match the pattern '{1}'.", requestedColumn.Value, column.ExpectedValueRange.Regex]);
                        continue;
                    }
                }

            }
        }

        /// <summary>
        /// With no schedule on the version, rows may be added at any time; otherwise the cron
        /// manager decides from the version's start, the last row's creation time and the captured
        /// current time.
        /// </summary>
        private bool ValidateExecutionInterval(ValidationContext<AddJournalRowApiRequest> context)
        {
            if (string.IsNullOrWhiteSpace(this._versionDbObject.ExecutionInterval))
            {
                return true;
            }
            // The last row is looked up for this version only; when there is none, a null creation
            // time goes to the cron manager.
            var lastInsertedRow = this._journalServiceLocator.JournalRowRepository.GetLastInsertedRow(this._versionDbObject.Id.Value);
            var result = this._cronesManager.CheckRowIntervalIsValid(this._versionDbObject.ExecutionInterval, this._versionDbObject.ValidFrom.Value, lastInsertedRow?.CreatedOn, this._currentTime, out DateTimeOffset? nextExecution, out string errorMessage);
            if (result == true)
            {
                return result;
            }

            // On rejection, the manager's own error text wins, then the next allowed time, then a
            // generic message, and every one is reported against VersionId.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                context.AddFailure(nameof(AddJournalRowApiRequest.VersionId), errorMessage);
                return false;
            }
            if (nextExecution != null)
            {
                // Uses the DateTime part of the offset value, so the shown time carries no offset.
                context.AddFailure(nameof(AddJournalRowApiRequest.VersionId), _localizer["Next possible time to insert row is at '{0}'.", nextExecution.Value.DateTime]);
                return false;
            }
            context.AddFailure(nameof(AddJournalRowApiRequest.VersionId), _localizer["Cannot calculate execution time"]);
            return false;
        }
    }
}
