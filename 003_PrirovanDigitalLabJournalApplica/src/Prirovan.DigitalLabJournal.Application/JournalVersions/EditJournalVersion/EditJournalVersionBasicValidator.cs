/*
 * Validates an edit-journal-version request before it is handled: the ids must be set, the
 * optional dates, interval and notification days must make sense, and the columns must be present,
 * numbered 1..N and uniquely named. The constructor registers the rules that need no outside data.
 * InitDataTypeRelatedRules adds per-column checks built from the known data types, so those checks
 * only run if it is called before validation. Column-level checks are chained with DependentRules
 * so each step runs only once the earlier ones passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cronos;

using FluentValidation;

using Microsoft.Extensions.Localization;

using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion
{
    public class EditJournalVersionBasicValidator : AbstractValidator<EditJournalVersionApiRequest>
    {
        private readonly IStringLocalizer<EditJournalVersionApiRequest> _localizer;
        private readonly IDateTimeOffsetProvider                        _dateTimeProvider;
        /// <summary>
        /// Factory that builds a column validator for a given set of data types, used by
        /// InitDataTypeRelatedRules.
        /// </summary>
        private readonly Func<IEnumerable<DataTypeResponse>, ColumnApiRequestBasicValidator> _columnApiRequestBasicValidatorResolver;


        /// <summary>
        /// Each call adds another per-item rule on Columns, built from the supplied data types.
        /// </summary>
        public void InitDataTypeRelatedRules(IEnumerable<DataTypeResponse> dataTypeResponses)
        {
            var columnApiRequestBasicValidator = _columnApiRequestBasicValidatorResolver(dataTypeResponses);
            RuleForEach(v => v.Columns).SetValidator(columnApiRequestBasicValidator);
        }

        public EditJournalVersionBasicValidator(IStringLocalizer<EditJournalVersionApiRequest> localizer, IDateTimeOffsetProvider dateTimeProvider, Func<IEnumerable<DataTypeResponse>, ColumnApiRequestBasicValidator> columnApiRequestBasicValidatorResolver)
        {
            _columnApiRequestBasicValidatorResolver = columnApiRequestBasicValidatorResolver;
            _localizer = localizer;
            _dateTimeProvider = dateTimeProvider;

            RuleFor(v => v.JournalId)
                .NotEmpty().WithMessage(_localizer["Please choose a {PropertyName}"])
                .WithName(_localizer["Journal"]);

            RuleFor(v => v.VersionId)
                .NotEmpty().WithMessage(_localizer["Please choose a {PropertyName}"])
                .WithName(_localizer["Version"]);

            // Compared with midnight of the current day from the provider, so a time earlier today
            // still passes; null means no start date and is allowed.
            RuleFor(v => v.ValidFrom)
                .Must(o => o == null || o >= _dateTimeProvider.GetNow().Date)
                .WithMessage(_localizer["Please ensure that {PropertyName} is greater than now"])
                .WithName(_localizer["Valid From"]);

            RuleFor(v => v.PreIntervalNotificationInDays)
                .Must(o => o == null || o > 0)
                .WithMessage(_localizer["Please ensure that {PropertyName} is greater than zero"])
                .WithName(_localizer["Pre Interval Notification In Days"]);

            // An empty or null interval means no schedule; otherwise Cronos must parse it as a
            // cron expression.
            RuleFor(v => v.ExecutionInterval)
                .Must(o => String.IsNullOrEmpty(o) || CronExpression.TryParse(o, out _))
                .WithMessage(_localizer["Please ensure that {PropertyName} is valid cron expression"])
                .WithName(_localizer["ExecutionInterval"]);

            RuleFor(v => v.Columns)
                .NotEmpty().WithMessage(_localizer["Please enter at least one {PropertyName}"])
                .WithName(_localizer["column"])
                .DependentRules(() =>
                {
                    RuleForEach(v => v.Columns)
                        .NotEmpty().WithMessage(_localizer["Please make sure {PropertyName} has value"])
                        .WithName(_localizer["columns"])
                        .DependentRules(() =>
                        {
                            // Runs only when Columns is non-empty and no item is null, so the code
                            // below can read each column without null checks.
                            RuleFor(v => v)
                                .Custom((updateJournalVersionRequest, context) =>
                                {
                                    if (!ValidateSortOrderSequential(updateJournalVersionRequest.Columns))
                                    {
                                        context.AddFailure(nameof(updateJournalVersionRequest.Columns), _localizer["Please correct the order of columns"]);
                                    }

                                    foreach (var column in updateJournalVersionRequest.Columns)
                                    {
                                        if (String.IsNullOrEmpty(column.Name))
                                        {
                                            continue;
                                        }

                                        // Names are compared after trimming and case-sensitively,
                                        // so "pH " and "pH" clash but "pH" and "PH" do not;
                                        // columns with a null name are not counted.
                                        if (updateJournalVersionRequest.Columns.Count(o => o.Name != null && o.Name.Trim().Equals(column.Name.Trim())) > 1)
                                        {
                                            context.AddFailure(nameof(updateJournalVersionRequest.Columns), _localizer["Column '{0}' is duplicated", column.Name]);

                                            // Stops after the first duplicate, so at most one
                                            // duplicate failure is reported per request.
                                            return;
                                        }
                                    }
                                });
                        });
                });
        }

        /// <summary>
        /// Every value from 1 to the column count must appear as some column's SortOrder. With
        /// three columns, orders 1,2,3 pass; 1,3,4 fail at 2; 1,1,2 fail at 3.
        /// </summary>
        private Boolean ValidateSortOrderSequential(List<ColumnApiRequest> columns)
        {
            for (var i = 1; i <= columns.Count; i++)
            {
                if (columns.FirstOrDefault(o => o.SortOrder == i) == null)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
