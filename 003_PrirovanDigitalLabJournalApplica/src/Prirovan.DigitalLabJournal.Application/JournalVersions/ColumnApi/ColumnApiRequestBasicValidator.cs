/*
 * Validates a ColumnApiRequest with FluentValidation and returns localized messages. The
 * constructor registers the rules that need no data type information: name, lengths, sort order
 * and the nested expected value range. InitDataTypeRelatedRules must be called with the known data
 * types before validating, or no MaxDecimalPlaces or DefaultValue rules exist. Those rules find
 * the request's DataTypeId in that list to get its primitive type. They then check decimal places
 * and whether the default value converts to that type.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Extensions;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;

public sealed class ColumnApiRequestBasicValidator : AbstractValidator<ColumnApiRequest>
{
    /// <summary>
    /// The localizers supply both messages and display names; the convertors are used only by the
    /// data-type rules.
    /// </summary>
    private readonly IStringLocalizer<ColumnApiRequest> _columnLocalizer;
    private readonly IStringLocalizer<ExpectedValueRangeApiRequest> _expectedRangeLocalizer;
    private readonly Convertor _convertor;
    private readonly DecimalConvertor _decimalConvertor;
    public ColumnApiRequestBasicValidator(IStringLocalizer<ColumnApiRequest> columnLocalizer, IStringLocalizer<ExpectedValueRangeApiRequest> expectedRangeLocalizer, Convertor convertor, DecimalConvertor decimalConvertor)
    {
        _columnLocalizer = columnLocalizer;
        _expectedRangeLocalizer = expectedRangeLocalizer;
        _convertor = convertor;
        _decimalConvertor = decimalConvertor;
        // A Guid.Empty DataTypeId fails, so a data type must always be chosen.
        RuleFor(o => o.DataTypeId)
            .NotEmpty()
            .WithMessage(_columnLocalizer["Please choose {PropertyName}"])
            .WithName(_columnLocalizer["datatype"]);
        // Stop cascade: an empty name reports only the "choose" message, not also the length
        // message; "ab" fails the 3 to 50 length check.
        RuleFor(o => o.Name)
                .Cascade(CascadeMode.Stop)
                .NotEmpty()
                .WithMessage(_columnLocalizer["Please choose {PropertyName}"])
                .WithName(_columnLocalizer["name"])
                .Length(3, 50)
                .WithMessage(_columnLocalizer["Please ensure that {PropertyName} is between {MinLength} and {MaxLength} characters long ({TotalLength} characters entered)"])
                .WithName(_columnLocalizer["name"]);
        RuleFor(o => o.DisplayFormat)
                .MaximumLength(100)
                .WithMessage(_columnLocalizer["Please ensure that {PropertyName} is less than {MaxLength} characters long ({TotalLength} characters entered)"])
                .WithName(_columnLocalizer["Display Format"]);
        RuleFor(o => o.CustomInputRequiredErrormessage)
                .MaximumLength(255)
                .WithMessage(_columnLocalizer["Please ensure that {PropertyName} is less than {MaxLength} characters long ({TotalLength} characters entered)"])
                .WithName(_columnLocalizer["Custom Input Required Errormessage"]);
        RuleFor(o => o.SortOrder)
                .GreaterThan(0)
                .WithMessage(_columnLocalizer["Please choose order of {PropertyName}"])
                .WithName(_columnLocalizer["Sort Order"]);
        // DependentRules runs the nested range validator only after NotNull passes, so the child
        // validator never receives null.
        RuleFor(v => v.ExpectedValueRange)
            .Cascade(CascadeMode.Stop)
            .NotNull()
            .WithMessage(_columnLocalizer["Please specify {PropertyName}"])
            .WithName(_columnLocalizer["Expected Value Range"])
            .DependentRules(() =>
            {
                RuleFor(v => v.ExpectedValueRange).SetValidator(new ExpectedValueRangeApiRequestBasicValidator(_expectedRangeLocalizer));
            });
    }
    public void InitDataTypeRelatedRules(IEnumerable<DataTypeResponse> dataTypeResponses)
    {
        // The three MaxDecimalPlaces rules together require a value greater than zero for decimal
        // types and require null for every other type.
        RuleFor(v => v.MaxDecimalPlaces)
            .NotNull()
            .When((columnApiRequest) => CheckMaxDecimalPlacesRequirement(dataTypeResponses, columnApiRequest))
            .WithMessage(_columnLocalizer["Please choose '{PropertyName}'"])
            .WithName(_columnLocalizer["Max Decimal Places"]);
        RuleFor(v => v.MaxDecimalPlaces)
            .Null()
            .When(columnApiRequest => !CheckMaxDecimalPlacesRequirement(dataTypeResponses, columnApiRequest))
            .WithMessage(_columnLocalizer["'{PropertyName}' should be null for all types except Decimal type"])
            .WithName(_columnLocalizer["Max Decimal Places"]);
        // Applies only when a value is present for a decimal type: 0 or -1 fails, 2 passes.
        RuleFor(v => v.MaxDecimalPlaces)
            .Must(o => o.HasValue && o.Value > 0)
            .When(columnApiRequest => columnApiRequest.MaxDecimalPlaces.HasValue && CheckMaxDecimalPlacesRequirement(dataTypeResponses, columnApiRequest))
            .WithMessage(_columnLocalizer["Please ensure that '{PropertyName}' is greater than zero"])
            .WithName(_columnLocalizer["Max Decimal Places"]);
        // Stop cascade: a value over 500 characters or one that cannot be converted skips the
        // later checks, so the decimal-places check only parses values that passed conversion.
        RuleFor(o => o.DefaultValue)
                .Cascade(CascadeMode.Stop)
                .MaximumLength(500)
                .Must((columnApiRequest, o) => CheckDefaultValueConvertibility(dataTypeResponses, columnApiRequest, o))
                .WithMessage(_columnLocalizer["Please choose a convertible {PropertyName}"])
                .WithName(_columnLocalizer["Default value"])
                .Must((columnApiRequest, o) => CheckDefaultValueMaxDecimalPlaces(dataTypeResponses, columnApiRequest, o))
                .WithMessage((columnApiRequest, o) => _columnLocalizer["The default value based on Max decimal places should have a maximum of {0} decimal points.", columnApiRequest.MaxDecimalPlaces])
                .WithName(_columnLocalizer["Default value"]);
    }
    private bool CheckMaxDecimalPlacesRequirement(IEnumerable<DataTypeResponse> dataTypeResponses, ColumnApiRequest columnApiRequest)
    {
        // If dataTypeResponses is null, this yields null and the method returns true, treating the
        // column as decimal. An id that is absent from a non-null list returns false.
        var decimalDataTypeResponseIds = dataTypeResponses?.Where(x => x.PrimitiveDataType == PrimitiveDataType.Decimal)?.Select(x => x.Id);
        return decimalDataTypeResponseIds is null || decimalDataTypeResponseIds.Contains(columnApiRequest.DataTypeId);
    }
    private bool CheckDefaultValueConvertibility(IEnumerable<DataTypeResponse> dataTypeResponses, ColumnApiRequest columnApiRequest, string value)
    {
        // An empty or null default value is optional and always passes.
        if (string.IsNullOrEmpty(value))
        {
            return true;
        }
        // An unknown DataTypeId or a null list leaves primitiveDataType null, so any non-empty
        // default value fails.
        var primitiveDataType = dataTypeResponses?.FirstOrDefault(x => x.Id == columnApiRequest.DataTypeId)?.PrimitiveDataType;
        return primitiveDataType.HasValue && _convertor.TryConvertValueToPrimitiveDataType(value, primitiveDataType.Value);
    }
    private bool CheckDefaultValueMaxDecimalPlaces(IEnumerable<DataTypeResponse> dataTypeResponses, ColumnApiRequest columnApiRequest, string value)
    {
        // Empty defaults pass, as in the convertibility check.
        if (string.IsNullOrEmpty(value))
        {
            return true;
        }
        var primitiveDataType = dataTypeResponses?.FirstOrDefault(x => x.Id == columnApiRequest.DataTypeId)?.PrimitiveDataType;
        // Only decimal types limit precision; other types pass here.
        if (primitiveDataType.HasValue && primitiveDataType.Value == PrimitiveDataType.Decimal)
        {
            var valueDecimalPlaces = _decimalConvertor.ConvertToDecimal(value).GetDecimalPlaces();
            // For example, MaxDecimalPlaces 2 and a value with 3 decimal places fails. If
            // MaxDecimalPlaces is null, the lifted comparison is false, so the check fails.
            return columnApiRequest.MaxDecimalPlaces >= valueDecimalPlaces;
        }
        return true;
    }
}
