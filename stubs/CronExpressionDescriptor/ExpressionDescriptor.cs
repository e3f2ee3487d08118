// Stand-in for CronExpressionDescriptor's ExpressionDescriptor: describes a five-field cron expression (minute hour day-of-month month day-of-week) in English.
using System.Globalization;

namespace CronExpressionDescriptor;

public static class ExpressionDescriptor
{
    private static readonly string[] Months = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames[..12];
    private static readonly string[] Days = CultureInfo.InvariantCulture.DateTimeFormat.DayNames;

    private sealed record Item(int From, int To, int Step, bool All);

    /// <summary>
    /// Of the options only ThrowExceptionOnParseError is read, whereas the library also applies
    /// settings such as 24-hour time and locale.
    /// </summary>
    public static string GetDescription(string expression, Options options)
    {
        try
        {
            return Describe(expression);
        }
        catch (FormatException) when (!options.ThrowExceptionOnParseError)
        {
            return "An error occurred when generating the expression description. Check the cron expression syntax.";
        }
    }

    private static string Describe(string expression)
    {
        var fields = (expression ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Exactly five fields are accepted, and Value rejects L, W and #, whereas
        // CronExpressionDescriptor also describes seconds and year fields and those characters.
        if (fields.Length != 5) throw new FormatException($"Expected 5 fields in the cron expression '{expression}', found {fields.Length}.");

        var minutes = Parse(fields[0], 0, 59, null);
        var hours = Parse(fields[1], 0, 23, null);
        var daysOfMonth = Parse(fields[2], 1, 31, null);
        var months = Parse(fields[3], 1, 12, Months);
        var daysOfWeek = Parse(fields[4], 0, 7, Days);

        return DescribeTime(minutes, hours)
               + Segment(daysOfMonth, d => d.ToString(CultureInfo.InvariantCulture), "days", list => $"on day {list} of the month")
               + Segment(daysOfWeek, d => Days[d % 7], "days of the week", list => $"only on {list}")
               + Segment(months, m => Months[m - 1], "months", list => $"only in {list}");
    }

    private static string DescribeTime(List<Item> minutes, List<Item> hours)
    {
        if (minutes is [{ All: false } minute] && minute.From == minute.To && hours.All(h => !h.All && h.From == h.To))
            return "At " + Join(hours.Select(h => Time(h.From, minute.From)).ToList());

        var minutePart = minutes switch
        {
            [{ All: true, Step: 0 }] => "Every minute",
            [{ All: true } every] => $"Every {every.Step} minutes",
            _ => $"At {List(minutes, m => m.ToString(CultureInfo.InvariantCulture), "minutes")} minutes past the hour"
        };
        var hourPart = hours switch
        {
            [{ All: true, Step: 0 }] => string.Empty,
            [{ All: true } every] => $", every {every.Step} hours",
            [{ Step: 0 } range] => $", between {Time(range.From, 0)} and {Time(range.To, 59)}",
            _ => $", at {List(hours, h => Time(h, 0), "hours")}"
        };
        return minutePart + hourPart;
    }

    private static string Segment(List<Item> items, Func<int, string> name, string unit, Func<string, string> phrase) => items switch
    {
        [{ All: true, Step: 0 }] => string.Empty,
        [{ All: true } every] => $", every {every.Step} {unit}",
        _ => ", " + phrase(List(items, name, unit))
    };

    private static string List(List<Item> items, Func<int, string> name, string unit) => Join(items.Select(item =>
        item.Step > 0 ? $"every {item.Step} {unit} from {name(item.From)} through {name(item.To)}"
        : item.From == item.To ? name(item.From)
        : $"{name(item.From)} through {name(item.To)}").ToList());

    private static string Join(List<string> parts) =>
        parts.Count == 1 ? parts[0] : string.Join(", ", parts[..^1]) + " and " + parts[^1];

    private static string Time(int hour, int minute) =>
        new DateTime(1, 1, 1, hour, minute, 0).ToString("hh:mm tt", CultureInfo.InvariantCulture);

    private static List<Item> Parse(string field, int min, int max, string[]? names)
    {
        var items = new List<Item>();
        foreach (var part in field.Split(','))
        {
            var stepParts = part.Split('/');
            if (stepParts.Length > 2) throw new FormatException($"Invalid cron field '{field}'.");
            var step = stepParts.Length == 2 ? Value(stepParts[1], 1, max, null) : 0;
            if (stepParts[0] is "*" or "?")
            {
                items.Add(new Item(min, max, step, true));
                continue;
            }
            var bounds = stepParts[0].Split('-');
            if (bounds.Length > 2) throw new FormatException($"Invalid cron field '{field}'.");
            var from = Value(bounds[0], min, max, names);
            var to = bounds.Length == 2 ? Value(bounds[1], min, max, names) : step > 0 ? max : from;
            if (to < from) throw new FormatException($"Invalid range in cron field '{field}'.");
            items.Add(new Item(from, to, step, false));
        }
        return items;
    }

    private static int Value(string text, int min, int max, string[]? names)
    {
        var index = names is null ? -1 : Array.FindIndex(names, n => n.StartsWith(text, StringComparison.OrdinalIgnoreCase) && text.Length >= 3);
        var value = index >= 0 ? index + min : int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var number) ? number : -1;
        if (value < min || value > max) throw new FormatException($"Invalid value '{text}' in cron expression.");
        return value;
    }
}
