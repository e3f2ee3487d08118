/*
 * Checks that an expected-value range request supplies the fields its range type needs. One custom
 * rule switches on ExpectedValueRangeType and calls the matching helper, which adds failures to
 * the shared validation context. A tolerance range needs a decimal value and at least one
 * tolerance. A min/max range needs at least one bound, with min below max when both are set. A
 * regex range needs a non-blank pattern.
 */
using System;

using FluentValidation;

using Microsoft.Extensions.Localization;

using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi
{
    public sealed class ExpectedValueRangeApiRequestBasicValidator : AbstractValidator<ExpectedValueRangeApiRequest>
    {
        private readonly IStringLocalizer<ExpectedValueRangeApiRequest> _localizer;

        public ExpectedValueRangeApiRequestBasicValidator(IStringLocalizer<ExpectedValueRangeApiRequest> localizer)
        {
            _localizer = localizer;

            RuleFor(V => V).Custom((expectedValueRangeApiRequest, context) =>
            {
                // None needs no fields; a type value with no case here adds no failures.
                switch (expectedValueRangeApiRequest.ExpectedValueRangeType)
                {
                    case ExpectedValueRangeType.None:
                    {
                        break;
                    }
                    case ExpectedValueRangeType.ExpectedValueWithTolerance:
                    {
                        ValidateToleranceExpectedValueRange(context, expectedValueRangeApiRequest);
                        break;
                    }
                    case ExpectedValueRangeType.MinMax:
                    {
                        ValidateMinMaxExpectedValueRange(context, expectedValueRangeApiRequest);
                        break;
                    }
                    case ExpectedValueRangeType.RegularExpression:
                    {
                        ValidateRegexExpectedValueRange(context, expectedValueRangeApiRequest);
                        break;
                    }
                }
            });
        }

        public void ValidateToleranceExpectedValueRange(ValidationContext<ExpectedValueRangeApiRequest> context,
                                                           ExpectedValueRangeApiRequest                 expectedValue)
        {
            if (!expectedValue.DecimalValue.HasValue)
            {
                context.AddFailure(nameof(expectedValue.DecimalValue), _localizer["Decimal Value is required"]);
            }

            // The same message is added to both tolerance fields so each one is marked when
            // neither is given.
            if (!expectedValue.LowerTolerance.HasValue && !expectedValue.UpperTolerance.HasValue)
            {
                context.AddFailure(nameof(expectedValue.LowerTolerance), _localizer["Lower or upper tolerance is required"]);
                context.AddFailure(nameof(expectedValue.UpperTolerance), _localizer["Lower or upper tolerance is required"]);
            }
        }

        public void ValidateMinMaxExpectedValueRange(ValidationContext<ExpectedValueRangeApiRequest> context,
                                                        ExpectedValueRangeApiRequest                 expectedValue)
        {
            if (!expectedValue.MinValue.HasValue && !expectedValue.MaxValue.HasValue)
            {
                context.AddFailure(nameof(expectedValue.MinValue), _localizer["Min or max value is required"]);
                context.AddFailure(nameof(expectedValue.MaxValue), _localizer["Min or max value is required"]);

                // Returning here skips the ordering check, which needs both bounds anyway.
                return;
            }

            // Applies only when both bounds are set and treats equality as invalid: min 5 with max
            // 5 fails, min 5 alone passes.
            if (expectedValue.MinValue.HasValue && expectedValue.MaxValue.HasValue && expectedValue.MinValue >= expectedValue.MaxValue)
            {
                context.AddFailure(nameof(expectedValue.MinValue), _localizer["Min value '{0}' should be less than max value '{1}'", expectedValue.MinValue, expectedValue.MaxValue]);
            }
        }

        public void ValidateRegexExpectedValueRange(ValidationContext<ExpectedValueRangeApiRequest> context,
                                                       ExpectedValueRangeApiRequest                 expectedValue)
        {
            // Only checks that a pattern is present; an empty or whitespace-only value counts as
            // missing, and the pattern's syntax is not checked.
            if (String.IsNullOrWhiteSpace(expectedValue.Regex))
            {
                context.AddFailure(nameof(expectedValue.Regex), _localizer["Regex is required"]);
            }
        }
    }
}
