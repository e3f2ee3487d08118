/*
 * Extends the basic request checks with checks against stored journal data. The constructor adds
 * two rules on JournalId. The first loads the journal and fails when it is missing or locked. The
 * second loads the version that is active at the current time and, only if one exists, runs
 * ValidateVersion. ValidateVersion stops at the first failing stage: version identity, last-row
 * check, column count, then a per-column pass over defaults, required flags, type, decimal places,
 * ranges and regex. The fields _journal and _versionDbObject are set by the rule callbacks and
 * read by later messages and checks, so the order of the rules matters.
 */
using System.Text.RegularExpressions;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Validation;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.ExpectedValueRange;
using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;
using Prirovan.DigitalLabJournal.CrossCutting.Extensions;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;

namespace Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;

public class EditJournalRowServerValidator : EditJournalRowBasicValidator, IServerSideValidation
{
    private readonly IStringLocalizer<EditJournalRowApiRequest> _localizer;
    private readonly IDateTimeOffsetProvider _dateTimeProvider;
    private readonly IJournalServiceLocator _journalServiceLocator;
    /// <summary>
    /// The two convertors serve different steps: _convertor only tests whether a value fits a
    /// column type, and _decimalConvertor produces the decimal used for place and range checks.
    /// </summary>
    private readonly Convertor _convertor;
    private readonly DecimalConvertor _decimalConvertor;
    private readonly ExpectedValueRangeMapper _expectedValueRangeMapper;

    /// <summary>
    /// Filled by GetAndCheckJournalIsLocked during the first JournalId rule; the locked message and
    /// ValidateVersionIsActiveVersion's message read its name, QM code and id.
    /// </summary>
    private IJournalDbObject _journal;
    /// <summary>
    /// Filled by GetAndCheckJournalHasLatestVersion; every check inside ValidateVersion reads it,
    /// which is why that work is registered as a dependent rule of the version lookup.
    /// </summary>
    private IJournalVersionDbObject _versionDbObject;

    
    /// <summary>
    /// Stores the loaded journal as a side effect and returns true when it is absent or locked, so
    /// the rule passes only on false.
    /// </summary>
    private bool GetAndCheckJournalIsLocked(Guid id)
    {
        _journal = _journalServiceLocator.JournalRepository.Get(id);
        return _journal == null || _journal.IsLocked;
    }

    /// <summary>
    /// Passes the provider's current time so the repository picks the version active now, stores
    /// it, and reports whether one was found.
    /// </summary>
    private bool GetAndCheckJournalHasLatestVersion(Guid id)
    {
        _versionDbObject = _journalServiceLocator.JournalVersionRepository.GetLastActiveVersionOfJournal(id, _dateTimeProvider.GetNow());
        return _versionDbObject != null;
    }
    
    /// <summary>
    /// Each stage assumes the earlier ones passed. For example, comparing column counts or values
    /// only makes sense once the request is known to target the active version and its last row.
    /// </summary>
    private void ValidateVersion(EditJournalRowApiRequest rowRequest, ValidationContext<EditJournalRowApiRequest> context)
    {
        if (!ValidateVersionIsActiveVersion(rowRequest.VersionId, context))
            return;

        if (!ValidateRowIsLastRowOfVersion(rowRequest.VersionId, rowRequest.RowId, context))
            return;
        
        if (!ValidateColumnsCount(rowRequest.Values.Count, context))
            return;
        
        ValidateColumnsValidity(rowRequest.Values, context);
    }
    
    /// <summary>
    /// A mismatch means the request names a version other than the one active now, typically an
    /// older one.
    /// </summary>
    private bool ValidateVersionIsActiveVersion(Guid versionId, ValidationContext<EditJournalRowApiRequest> context)
    {
        var result = _versionDbObject.Id.Value == versionId;
        if (!result)
            context.AddFailure(nameof(EditJournalRowApiRequest.VersionId),
                _localizer["The latest version for Journal '{0}' (QM-Code: '{1}', ID: '{2}') is version {3} (ID: '{4}'). You are trying to add a row to an older version with ID {5}",
                    _journal.Name, _journal.QMCode, _journal.Id, _versionDbObject.VersionIndex, _versionDbObject.Id, versionId]);

        return result;
    }

    /// <summary>
    /// Only the most recently inserted row of the version may be edited; a version with no rows
    /// fails as well, because the lookup returns null.
    /// </summary>
    private bool ValidateRowIsLastRowOfVersion(Guid versionId, Guid rowId, ValidationContext<EditJournalRowApiRequest> context)
    {
        var lastInsertedRow = _journalServiceLocator.JournalRowRepository.GetLastInsertedRow(versionId);

        if (lastInsertedRow == null || !lastInsertedRow.Id.Value.Equals(rowId))
        {
            context.AddFailure(nameof(EditJournalRowApiRequest.RowId), _localizer["Row '{0}' is not the last inserted row of this version", rowId]);
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// The count must match exactly: with 3 columns defined, both 2 and 4 values fail. Duplicate
    /// names at the right count are caught later, since the skipped column is reported as not
    /// initiated.
    /// </summary>
    private bool ValidateColumnsCount(int columnCount, ValidationContext<EditJournalRowApiRequest> context)
    {
        var result = _versionDbObject.Columns.Count == columnCount;
        if (!result)
            context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Columns count should be {0}. ({1} column entered)", _versionDbObject.Columns.Count, columnCount]);

        return result;
    }
    
    private void ValidateColumnsValidity(List<RowValueApiRequest> request, ValidationContext<EditJournalRowApiRequest> context)
    {
        // The full Int32 range decides below whether a stored min or max can be turned into an int
        // at all; bounds outside it are not applied.
        int integerMinAllowedValue = int.MinValue;
        int integerMaxAllowedValue = int.MaxValue;

        // The loop runs over the version's columns, not the request values. Each column collects
        // at most one failure, because every failure is followed by continue or is the last check
        // for its type.
        foreach (var column in _versionDbObject.Columns.ToList())
        {
            // string.Equals here is ordinal and case-sensitive, so "pH" and "PH" are different
            // columns; the first value with a matching name wins.
            var columnData = request.FirstOrDefault(o => o.ColumnName.Equals(column.Name));
            if (columnData == null)
            {
                context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Column '{0}' is not initiated", column.Name]);
                continue;
            }
            
            // A default-only column accepts nothing but its default. A null default requires a
            // null value. Otherwise the value's text is compared case-insensitively, e.g. default
            // "OK" accepts "ok".
            if (column.UseOnlyDefaultValue) //This should be handled inside UI
            {
                if(column.DefaultValue == null)
                {
                    if(columnData.Value != null)
                        context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Value for Column '{0}' should be null same as default value.", column.Name]);
                    continue;
                }
                else if(column.DefaultValue.ToLower() != columnData.Value?.ToString()?.ToLower()) //This should be handled inside UI
                {
                    context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Value for Column '{0}' should be '{1}' same as default value.", column.Name, column.DefaultValue]);
                    continue;
                }
                continue;
            }
            
            // A required column rejects null, while an optional column with a null value passes
            // without any further checks.
            if(column.IsInputRequired && columnData.Value == null)
            {
                context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Column '{0}' is required", column.Name]);
                continue;
            }
            
            if (columnData.Value == null)
                continue;
            
            // A failed conversion ends the checks for this column; the Int32.Parse and
            // ConvertToDecimal calls below rely on this check having passed.
            if (!_convertor.TryConvertValueToPrimitiveDataType(columnData.Value, column.ColumnPrimitiveDataType))
            {
                context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Value '{0}' for Column '{1}' is not convertible to type: '{2}'", columnData.Value, column.Name, column.ColumnPrimitiveDataType]);
                continue;
            }

            // The range type stays None when the column has no range, so none of the range
            // branches below apply.
            CrossCutting.Enums.ExpectedValueRangeType expectedValueRangeType = CrossCutting.Enums.ExpectedValueRangeType.None;
            
            if(column.ExpectedValueRange != null)
                expectedValueRangeType = _expectedValueRangeMapper.GetExpectedValueRangeType(column.ExpectedValueRange);

            //Check Integer Expected Value Range
            if (column.ColumnPrimitiveDataType == CrossCutting.Enums.PrimitiveDataType.Integer)
            {
                // Parses the value's text; this cannot fail here because convertibility to Integer
                // was confirmed above.
                var providedIntValue = Int32.Parse(columnData.Value.ToString());
                
                if (column.ExpectedValueRange != null && expectedValueRangeType == CrossCutting.Enums.ExpectedValueRangeType.MinMax)
                {
                    // A null MinValue makes this lifted comparison false, so the bound is skipped.
                    // Convert.ToInt32 rounds to the nearest even integer, so a stored min of 2.5
                    // becomes 2 and a value of 2 passes.
                    if (column.ExpectedValueRange.MinValue >= integerMinAllowedValue)
                    {
                        var minValue = Convert.ToInt32(column.ExpectedValueRange.MinValue!.Value);
                        if (providedIntValue < minValue)
                        {
                            context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Value '{0}' should be greater than '{1}'.", providedIntValue, minValue]);
                            continue;
                        }
                    }

                    // The same rules apply to the upper bound: a null MaxValue is skipped, and a
                    // stored max of 7.5 rounds to 8, so 8 passes and 9 fails.
                    if (column.ExpectedValueRange.MaxValue <= integerMaxAllowedValue)
                    {
                        var maxValue = Convert.ToInt32(column.ExpectedValueRange.MaxValue!.Value);
                        if (providedIntValue > maxValue)
                        {
                            context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Value '{0}' should be less than '{1}'.", providedIntValue, maxValue]);
                            continue;
                        }
                    }
                }
            }
            
            //Check Decimal Value.
            if (column.ColumnPrimitiveDataType == CrossCutting.Enums.PrimitiveDataType.Decimal)
            {
                {
                    var decimalValue = _decimalConvertor.ConvertToDecimal(columnData.Value);
                    // The place count is checked before the range, e.g. if the value has 3 places
                    // and MaxDecimalPlaces is 2, it fails on places alone.
                    var decimalPlaces = decimalValue.GetDecimalPlaces();
                    
                    if (column.MaxDecimalPlaces != null && decimalPlaces > column.MaxDecimalPlaces)
                    {
                        context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["'{0}' should have maximum '{2}' decimal point.", columnData.Value, column.Name, column.MaxDecimalPlaces]);
                        continue;
                    }
                    
                    // In MinMax mode each bound is optional; a value of 5 with min 1 and no max
                    // passes.
                    if (column.ExpectedValueRange != null && expectedValueRangeType == CrossCutting.Enums.ExpectedValueRangeType.MinMax)
                    {
                        if (column.ExpectedValueRange.MinValue != null   && decimalValue < column.ExpectedValueRange.MinValue)
                        {
                            context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Value '{0}' should be greater than '{1}'.", decimalValue, column.ExpectedValueRange.MinValue]);
                            continue;
                        }

                        if (column.ExpectedValueRange.MaxValue != null && decimalValue > column.ExpectedValueRange.MaxValue)
                            context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Value '{0}' should be less than '{1}'.", decimalValue, column.ExpectedValueRange.MaxValue]);
                    }
                    else if (column.ExpectedValueRange != null && expectedValueRangeType == CrossCutting.Enums.ExpectedValueRangeType.ExpectedValueWithTolerance)
                    {
                        // The tolerances are taken as absolute values, so the sign stored does not
                        // matter. With an expected value of 10, a lower tolerance of -0.5 or 0.5
                        // gives 9.5, and an upper tolerance of 0.2 gives 10.2. A missing tolerance
                        // leaves that side open.
                        if (column.ExpectedValueRange.DecimalValue != null && column.ExpectedValueRange.LowerTolerance != null)
                        {
                            decimal? expectedValueStart = column.ExpectedValueRange.DecimalValue - Math.Abs(column.ExpectedValueRange.LowerTolerance.Value);
                            if (decimalValue < expectedValueStart)
                            {
                                context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Value '{0}' should be greater than '{1}'.", decimalValue, expectedValueStart]);
                                continue;
                            }
                             
                        }
                        
                        if (column.ExpectedValueRange.DecimalValue != null && column.ExpectedValueRange.UpperTolerance != null)
                        {
                            decimal? expectedValueEnd = column.ExpectedValueRange.DecimalValue + Math.Abs(column.ExpectedValueRange.UpperTolerance.Value);
                            if (decimalValue > expectedValueEnd)
                                context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["Value '{0}' should be less than '{1}'.", decimalValue, expectedValueEnd]);
                        }
                    }
                }
            }
            
            //Check String Value.
            if (column.ColumnPrimitiveDataType == CrossCutting.Enums.PrimitiveDataType.String && expectedValueRangeType == CrossCutting.Enums.ExpectedValueRangeType.RegularExpression && column.ExpectedValueRange != null)
            {
                // The regex only applies when a pattern is set and the value's text is non-blank,
                // so blank strings pass. Regex.IsMatch accepts a match anywhere unless the pattern
                // is anchored, e.g. \d accepts "a1".
                if(!string.IsNullOrWhiteSpace(column.ExpectedValueRange.Regex))
                {
                    var stringValue = columnData.Value.ToString();
                    if (!string.IsNullOrWhiteSpace(stringValue))
                    {
                        if (!Regex.IsMatch(stringValue, column.ExpectedValueRange.Regex))
                        {
                            context.AddFailure(nameof(EditJournalRowApiRequest.Values), _localizer["'{0}' should match the pattern '{1}'.", columnData.Value, column.ExpectedValueRange.Regex]);
                            continue;
                        }
                    }
                   
                }
            }
        }
    }

    /// <summary>
    /// The base constructor registers the shape rules first; the rules below add checks that read
    /// from storage.
    /// </summary>
    public EditJournalRowServerValidator(IStringLocalizer<EditJournalRowApiRequest> localizer,
        IDateTimeOffsetProvider dateTimeProvider,
        IJournalServiceLocator journalServiceLocator,
        Convertor convertor,
        DecimalConvertor decimalConvertor,
        ExpectedValueRangeMapper expectedValueRangeMapper) : base(localizer)
    {
        _localizer = localizer;
        _dateTimeProvider = dateTimeProvider;
        _journalServiceLocator = journalServiceLocator;
        _convertor = convertor;
        _decimalConvertor = decimalConvertor;
        _expectedValueRangeMapper = expectedValueRangeMapper;

        //Db Validations
        // Journal is not Locked
        RuleFor(v => v.JournalId)
            .Must(v =>
            {
                // Calling the loader here fills _journal before the messages and the version rule
                // read it; the rule passes only for an existing, unlocked journal.
                var result = GetAndCheckJournalIsLocked(v);
                return !result;
            }).WithMessage(v => localizer["Journal '{0}' (QM-Code: '{1}', ID: '{2}') is locked", _journal.Name, _journal.QMCode, _journal.Id])
            .WithName(localizer["journal"])
            .WithMessage(v => localizer["Journal with ID '{PropertyValue}' was not found"]);

        // Journal has an active version
        RuleFor(v => v.JournalId)
            .Must(GetAndCheckJournalHasLatestVersion)
            .WithMessage(v => localizer["There is no active version for journal '{PropertyValue}'"])
            .WithName(localizer["Journal"])
            .DependentRules(() =>
            {
                // Runs only when an active version was found, so _versionDbObject is set inside
                // ValidateVersion; Custom lets one rule add several failures to the context.
                RuleFor(v => v).Custom((rowApiRequest, context) => ValidateVersion(rowApiRequest, context));
            });
    }
}
