/*
 * Horizontal alignment for displayed values: left, center or right.
 */
namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;

public enum TextAlign
{
    Left,
    Center,
    Right
}
