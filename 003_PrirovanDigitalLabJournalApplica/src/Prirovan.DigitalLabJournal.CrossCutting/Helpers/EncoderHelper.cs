/*
 * Turns Base64 text back into a UTF-8 string; text that isn't valid Base64 makes
 * Convert.FromBase64String throw FormatException.
 */
using System.Text;

namespace Prirovan.DigitalLabJournal.CrossCutting.Helpers;

public sealed class EncoderHelper
{
    public string DecodeFromBase64(string value) => Encoding.UTF8.GetString(Convert.FromBase64String(value));
}
