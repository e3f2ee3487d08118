/*
 * Counts a decimal's significant fractional digits. The division strips trailing zeros, so 2.50m
 * gives 1, and bits 16–23 of GetBits' fourth element hold that scale.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Extensions;

public static class DecimalExtensions
{
    public static int GetDecimalPlaces(this decimal value)
    {
        return (decimal.GetBits(value / 1.000000000000000000000000000000000m)[3] >> 16) & 0xFF;
    }
}
