/*
 * Checks CronesManager.CheckRowIntervalIsValid for a daily 08:00 cron schedule starting at
 * ValidFrom. A row is refused before ValidFrom or when the last row already lies in the current
 * interval, and allowed in a new one; a bad expression gives an error and no next time.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Crones;

namespace Prirovan.DigitalLabJournal.Tests;

public class CronesManagerTests
{
    private const string DailyAtEight = "0 8 * * *";
    private static readonly DateTimeOffset ValidFrom = At(10, 0);

    /// <summary>
    /// Builds a local time in one fixed month from day, hour and minute; ValidFrom is At(10, 0).
    /// </summary>
    private static DateTimeOffset At(int day, int hour, int minute = 0) =>
        new(new DateTime(2024, 1, day, hour, minute, 0, DateTimeKind.Local));

    private static bool Check(DateTimeOffset? lastCreatedOn, DateTimeOffset now, out DateTimeOffset? next, out string error) =>
        new CronesManager().CheckRowIntervalIsValid(DailyAtEight, ValidFrom, lastCreatedOn, now, out next, out error);

    [Fact]
    public void Row_before_valid_from_is_refused_until_valid_from()
    {
        Assert.False(Check(null, At(9, 12), out var next, out var error));
        Assert.Equal(ValidFrom, next);
        Assert.Empty(error);
    }

    [Fact]
    public void Row_inside_an_already_used_interval_is_refused_until_the_next_occurrence()
    {
        // Last row At(10, 8, 30) and now At(10, 20) both fall in the interval that began At(10,
        // 8), so the next allowed time is At(11, 8).
        Assert.False(Check(At(10, 8, 30), At(10, 20), out var next, out _));
        Assert.Equal(At(11, 8), next);
    }

    [Fact]
    public void Row_is_allowed_in_a_new_interval()
    {
        Assert.True(Check(null, At(10, 9), out _, out _));
        Assert.True(Check(At(10, 8, 30), At(11, 8, 5), out _, out _));
    }

    [Fact]
    public void Invalid_cron_expression_gives_an_error()
    {
        Assert.False(new CronesManager().CheckRowIntervalIsValid("every day", ValidFrom, null, At(10, 9), out var next, out var error));
        Assert.Null(next);
        Assert.NotEmpty(error);
    }
}
