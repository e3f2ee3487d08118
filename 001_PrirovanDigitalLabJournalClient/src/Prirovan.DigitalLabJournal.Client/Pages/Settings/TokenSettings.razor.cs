/*
 * Loads the token lifetime settings for editing and saves them back. It converts between lifetimes
 * stored in minutes and the unit chosen for each token. On start the page fetches the settings,
 * rescales each lifetime from minutes into its unit, and keeps that object as the form model. On a
 * confirmed submit it converts the shown values back to minutes in an update command and sends it.
 * On success it copies the returned Id and ConcurrencyStamp into the model; on failure it shows
 * the errors on the form and in a snackbar. Both conversions treat a month as 30 days.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Enums;
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Commands.UpdateSettings.UpdateTokenSettings;
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Queries.GetSettings.GetTokenSettings;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;


namespace Prirovan.DigitalLabJournal.Client.Pages.Settings;

[Authorize]
[Route("/settings/tokenSettings")]
public partial class TokenSettings
{
    [Inject] private IAppSettingsClient _appSettingsClient { get; set; }
    [Inject] private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; }
    [Inject] private IStringLocalizer<TokenSettings> _localizer { get; set; }

    private EditContextApiExceptionFallback _editContextApiExceptionFallback;

    private GetTokenSettingsForEditResponse _tokenSettingsForEdit = new GetTokenSettingsForEditResponse();
    private UpdateTokenSettingsCommand _updateTokenSettingsCommand;
    /// <summary>
    /// Factors for dividing minutes down. DaysInMonth must equal the 30 used in
    /// ConvertTimeToMinutes or a month value will not round-trip.
    /// </summary>
    private int MinutesInHour = 60;
    private int HoursInDay = 24;
    private int DaysInMonth = 30;



    protected override async Task OnInitializedAsync()
    {
        _breadcrumbService.SetBreadcrumbItems(new List<BreadcrumbItem>
        {
            new BreadcrumbItem(_localizer["Home"], href: "/", disabled: false),
            new BreadcrumbItem(_localizer["Settings"], href: "#", disabled: true),
            new BreadcrumbItem(_localizer["Token Settings"], href: "#", disabled: true)
        });
        // If this fails, the model stays the empty instance from its field initializer, so the
        // form still renders.
        var tokenSettingResponse = await _appSettingsClient.GetTokenSettings();
        if (tokenSettingResponse.IsSuccessStatusCode)
        {
            ConfigureTokenSettingModel(tokenSettingResponse.Payload);
        }
        else
        {
            _snackbarApiExceptionProvider.ShowErrors(tokenSettingResponse.ApiErrorResponse);
        }
    }

    private void ConfigureTokenSettingModel(GetTokenSettingsForEditResponse tokenSetting)
    {
        // The response object itself becomes the form model. Its lifetimes are then overwritten in
        // place, from minutes into the chosen unit.
        _tokenSettingsForEdit = tokenSetting;
        _tokenSettingsForEdit.AccessTokenUoT = tokenSetting.AccessTokenUoT;
        _tokenSettingsForEdit.AccessTokenTimeSpan =
            ConvertTimeBasedOnUnitOfTime(tokenSetting.AccessTokenUoT, tokenSetting.AccessTokenTimeSpan);
        _tokenSettingsForEdit.RefreshTokenUoT = tokenSetting.RefreshTokenUoT;
        _tokenSettingsForEdit.RefreshTokenTimeSpan =
            ConvertTimeBasedOnUnitOfTime(tokenSetting.RefreshTokenUoT, tokenSetting.RefreshTokenTimeSpan);
    }

    /// <summary>
    /// Divides a minute count down into the given unit. A null value returns null before the unit
    /// is checked, so an unknown unit only throws when a value is present.
    /// </summary>
    private double? ConvertTimeBasedOnUnitOfTime(int unitOfTime, double? timeInMinute)
    {
        double? timeSpan = null;
        if (timeInMinute is null)
        {
            return timeSpan;
        }
        switch ((UnitOfTime)unitOfTime)
        {
            case UnitOfTime.Minutes:
                timeSpan = timeInMinute;
                break;
            case UnitOfTime.Hours:
                // For example, 90 minutes / 60 gives 1.5 hours.
                timeSpan = timeInMinute / (double)MinutesInHour;
                break;
            case UnitOfTime.Days:
                // For example, 2880 minutes / 24 / 60 gives 2 days; the order of the two divisions
                // does not change the result.
                timeSpan = (timeInMinute / (double)HoursInDay) / (double)MinutesInHour;
                break;
            case UnitOfTime.Month:
                // For example, 43200 minutes / 30 / 24 / 60 gives 1 month.
                timeSpan = ((timeInMinute / (double)DaysInMonth) / (double)HoursInDay) / (double)MinutesInHour;
                break;
            default:
                // Any unit outside the four handled cases is rejected rather than shown
                // unconverted.
                throw new ArgumentOutOfRangeException();
        }

        return timeSpan;
    }

    private async Task SubmitForm()
    {

        // Nothing is sent unless the user confirms the dialog.
        bool isConfirmed = await ConfirmDialog.Create(_dialogService,
            _localizer["Confirm"],
            _localizer["Are you sure you want to save this record?"],
            Color.Warning,
            _localizer["Save"]);

        if (isConfirmed)
        {
            // The form model keeps its values in the chosen units; only the command carries
            // minutes.
            var updateTokenSettingsCommand = GetUpdateTokenSettingsCommand(_tokenSettingsForEdit);
            var response = await _appSettingsClient.UpdateTokenSettings(updateTokenSettingsCommand);

            if (response.IsSuccessStatusCode)
            {
                // Keeping the returned Id and ConcurrencyStamp means a later save from this page
                // sends the values the server last returned.
                _tokenSettingsForEdit.Id = response.Payload.Id;
                _tokenSettingsForEdit.ConcurrencyStamp = response.Payload.ConcurrencyStamp;
                _snackbar.Add(response.Payload.SuccessMessage, Severity.Success);
            }
            else
            {
                // API errors go onto the matching form fields, and the snackbar then reports them
                // as well.
                _editContextApiExceptionFallback.PopulateFormErrors(response.ApiErrorResponse);
                _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
            }
        }
    }

    private UpdateTokenSettingsCommand GetUpdateTokenSettingsCommand(GetTokenSettingsForEditResponse tokenSettingsForEdit)
    {
        UpdateTokenSettingsCommand updateTokenSettingsCommand = new UpdateTokenSettingsCommand
        {
            Id = tokenSettingsForEdit.Id,
            AccessTokenUoT = tokenSettingsForEdit.AccessTokenUoT,
            AccessTokenTimeSpan =
            ConvertTimeToMinutes(tokenSettingsForEdit.AccessTokenUoT, tokenSettingsForEdit.AccessTokenTimeSpan),
            RefreshTokenUoT = tokenSettingsForEdit.RefreshTokenUoT,
            RefreshTokenTimeSpan =
            ConvertTimeToMinutes(tokenSettingsForEdit.RefreshTokenUoT, tokenSettingsForEdit.RefreshTokenTimeSpan),
            ConcurrencyStamp = tokenSettingsForEdit.ConcurrencyStamp
        };


        return updateTokenSettingsCommand;
    }

    /// <summary>
    /// The inverse of ConvertTimeBasedOnUnitOfTime. It uses TimeSpan to multiply hours and days up
    /// to minutes, and null passes through unchanged.
    /// </summary>
    private double? ConvertTimeToMinutes(int unitOfTime, double? timeSpan)
    {
        double? minutes = null;
        if (timeSpan is null)
        {
            return minutes;
        }
        var timeSpanValue = timeSpan.Value;

        switch ((UnitOfTime)unitOfTime)
        {
            case UnitOfTime.Minutes:
                minutes = timeSpanValue;
                break;
            case UnitOfTime.Hours:
                minutes = TimeSpan.FromHours(timeSpanValue).TotalMinutes;
                break;
            case UnitOfTime.Days:
                minutes = TimeSpan.FromDays(timeSpanValue).TotalMinutes;
                break;
            case UnitOfTime.Month:
                // Months become 30 days before conversion; for example, 2 months gives 60 days,
                // which gives 86400 minutes.
                timeSpanValue *= 30;
                minutes = TimeSpan.FromDays(timeSpanValue).TotalMinutes;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return minutes;
    }
}
