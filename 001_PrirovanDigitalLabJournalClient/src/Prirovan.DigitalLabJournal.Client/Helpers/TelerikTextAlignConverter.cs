/*
 * Maps the application's TextAlign to Telerik's ColumnTextAlign; a null value or any value not
 * listed gives null.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Telerik.Blazor;

namespace Prirovan.DigitalLabJournal.Client.Helpers;

public sealed class TelerikTextAlignConverter
{
    public ColumnTextAlign? GetTelerikTextAlign(TextAlign? textAlign) => textAlign switch
    {
        TextAlign.Left => ColumnTextAlign.Left,
        TextAlign.Center => ColumnTextAlign.Center,
        TextAlign.Right => ColumnTextAlign.Right,
        _ => null
    };
}
