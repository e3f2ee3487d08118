/*
 * Validates an add-journal-version request before it is processed. The constructor registers the
 * fixed rules: journal id, start date, notification days, cron interval, and the checks on the
 * column list. Per-column checks depend on data types known only at run time, so callers add them
 * afterwards through InitDataTypeRelatedRules. Column order and name uniqueness are checked only
 * after the list is non-empty and every entry has a value.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Cronos;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;

public class AddJournalVersionBasicValidator : AbstractValidator<AddJournalVersionApiRequest>
{
    private readonly IStringLocalizer<AddJournalVersionApiRequest> _addJournalLocalizer;
    private readonly IDateTimeOffsetProvider _dateTimeProvider;
    /// <summary>
    /// Builds a column validator for a given set of data types; it is used only in
    /// InitDataTypeRelatedRules.
    /// </summary>
    private readonly Func<IEnumerable<DataTypeResponse>, ColumnApiRequestBasicValidator> _columnApiRequestBasicValidatorResolver;

    /// <summary>
    /// Until this is called, individual columns are not checked against the supplied data types.
    /// </summary>
    public void InitDataTypeRelatedRules(IEnumerable<DataTypeResponse> dataTypeResponses)
    {
        var columnApiRequestValidator = _columnApiRequestBasicValidatorResolver(dataTypeResponses);

        RuleForEach(v => v.Columns).SetValidator(columnApiRequestValidator);
    }

    public AddJournalVersionBasicValidator(
        IStringLocalizer<AddJournalVersionApiRequest> addJournalLocalizer,
        IDateTimeOffsetProvider dateTimeProvider,
        Func<IEnumerable<DataTypeResponse>, ColumnApiRequestBasicValidator> columnApiRequestBasicValidatorResolver
    )
    {
        _addJournalLocalizer = addJournalLocalizer;
        _dateTimeProvider = dateTimeProvider;
        _columnApiRequestBasicValidatorResolver = columnApiRequestBasicValidatorResolver;

        RuleFor(v => v.JournalId)
            .NotEmpty()
            .WithMessage(_addJournalLocalizer["Please choose a {PropertyName}"])
            .WithName(_addJournalLocalizer["journal"]);

        // Compares against the date part of now, so a value earlier today still passes even though
        // the message says "greater than now".
        RuleFor(v => v.ValidFrom)
            .Must(o => o is null || o.Value >= _dateTimeProvider.GetNow().Date)
            .WithMessage(_addJournalLocalizer["Please ensure that {PropertyName} is greater than now"])
            .WithName(_addJournalLocalizer["ValidFrom"]);

        // Zero is rejected; null means no notification is configured.
        RuleFor(v => v.PreIntervalNotificationInDays)
            .Must(o => o is null || o.Value > 0)
            .WithMessage(_addJournalLocalizer["Please ensure that {PropertyName} is greater than zero"])
            .WithName(_addJournalLocalizer["preIntervalNotificationInDays"]);

        // Null or empty means no schedule; any other value must parse as a Cronos cron expression.
        RuleFor(v => v.ExecutionInterval)
            .Must(o => string.IsNullOrEmpty(o) || CronExpression.TryParse(o, out _))
            .WithMessage(_addJournalLocalizer["Please ensure that {PropertyName} is valid cron expression"])
            .WithName(_addJournalLocalizer["ExecutionInterval"]);

        RuleFor(v => v.Columns)
            .NotEmpty()
            .WithMessage(_addJournalLocalizer["Please enter at least one {PropertyName}"])
            .WithName(_addJournalLocalizer["column"])
            .DependentRules(() =>
            {
                RuleForEach(v => v.Columns)
                    .NotEmpty()
                    .WithMessage(_addJournalLocalizer["Please make sure {PropertyName} has value"])
                    .WithName(_addJournalLocalizer["columns"])
                    .DependentRules(() =>
                    {
                        RuleFor(v => v)
                            .Custom((updateJournalVersionRequest, context) =>
                            {
                                if (!ValidateSortOrderSequential(updateJournalVersionRequest.Columns))
                                {
                                    context.AddFailure(nameof(updateJournalVersionRequest.Columns), _addJournalLocalizer["Please correct the order of columns"]);
                                }

                                foreach (var column in updateJournalVersionRequest.Columns)
                                {
                                    // Names are compared after trimming and are case-sensitive, so
                                    // "pH " and "pH" clash but "PH" and "pH" do not.
                                    if (updateJournalVersionRequest.Columns.Where(o => o.Name.Trim().Equals(column.Name.Trim())).Count() > 1)
                                    {
                                        context.AddFailure(nameof(updateJournalVersionRequest.Columns), _addJournalLocalizer["Column '{0}' is duplicated", column.Name]);
                                        // Stops after the first duplicate, so only one
                                        // duplicate-name failure is reported.
                                        break;
                                    }
                                }
                            });
                    });
            });
    }

    /// <summary>
    /// Requires every value from 1 to Count to appear as a SortOrder. With three columns, orders
    /// 2,3,1 pass, but 1,1,2 fail because 3 is missing. Since there are exactly Count columns,
    /// passing means the orders are a permutation of 1..Count.
    /// </summary>
    private bool ValidateSortOrderSequential(List<ColumnApiRequest> columns)
    {
        for (var i = 1; i <= columns.Count; i++)
        {
            var column = columns.FirstOrDefault(o => o.SortOrder == i);
            if (column is null)
            {
                return false;
            }
        }
        return true;
    }
}
