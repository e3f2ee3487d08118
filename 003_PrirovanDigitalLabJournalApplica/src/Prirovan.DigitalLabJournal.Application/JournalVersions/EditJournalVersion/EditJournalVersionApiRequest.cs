/*
 * Defines the data an edit-journal-version request carries: which journal and version to change,
 * an optional description, start date, cron-style execution interval and notification lead time,
 * two display flags, and the column definitions that EditJournalVersionBasicValidator checks.
 */
using System;
using System.Collections.Generic;

using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion
{
    public sealed record EditJournalVersionApiRequest
    {
        public Guid                     JournalId                     { get; set; }
        public Guid                     VersionId                     { get; set; }
        public String?                  Description                   { get; set; }
        public DateTimeOffset?          ValidFrom                     { get; set; }
        public String?                  ExecutionInterval             { get; set; }
        public Int32?                   PreIntervalNotificationInDays { get; set; }
        public Boolean                  RedirectAfterAddRow           { get; set; }
        public Boolean                  ShowLastInsertedRow           { get; set; }
        /// <summary>
        /// Starts as an empty list, but both the list and its items may be null when a client sends
        /// them, so the validator guards against each case before reading columns.
        /// </summary>
        public List<ColumnApiRequest?>? Columns                       { get; set; } = new List<ColumnApiRequest?>();
    }
}
