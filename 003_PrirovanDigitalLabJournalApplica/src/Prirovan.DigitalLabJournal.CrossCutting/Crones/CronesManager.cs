using Cronos;

namespace Prirovan.DigitalLabJournal.CrossCutting.Crones;

public sealed class CronesManager
{
    /// <summary>
    /// The execution interval splits time into periods: from <paramref name="validFrom"/> to the first cron
    /// occurrence, then from each occurrence to the next. One row is allowed per period.
    /// </summary>
    public bool CheckRowIntervalIsValid(string cron, DateTimeOffset validFrom, DateTimeOffset? lastCreatedOn,
        DateTimeOffset now, out DateTimeOffset? nextExecution, out string errorMessage)
    {
        nextExecution = null;
        errorMessage = string.Empty;

        if (!CronExpression.TryParse(cron, out var expression))
        {
            errorMessage = $"Execution interval '{cron}' is not a valid cron expression.";
            return false;
        }

        if (now < validFrom)
        {
            nextExecution = validFrom;
            return false;
        }

        if (lastCreatedOn is null)
        {
            return true;
        }

        nextExecution = expression.GetNextOccurrence(lastCreatedOn.Value, TimeZoneInfo.Local);
        return nextExecution is not null && nextExecution <= now;
    }
}
