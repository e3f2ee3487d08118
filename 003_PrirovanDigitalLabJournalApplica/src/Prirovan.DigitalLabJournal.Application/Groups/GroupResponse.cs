/*
 * Data shape for returning a group to callers: its id, the id and name of its department, the
 * group name and the group's journals.
 */
using System;
using System.Collections.Generic;
using Prirovan.DigitalLabJournal.Application.GroupJournals;

namespace Prirovan.DigitalLabJournal.Application.Groups
{
    public sealed class GroupResponse
    {
        public Guid Id
        {
            get;
            set;
        }

        public Guid DepartmentId
        {get;set;
        }

        public string DepartmentName
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as an empty list, so a new instance never holds null here unless a caller assigns
        /// it.
        /// </summary>
        public List<GroupJournalResponse> GroupJournals { get; set; } = new List<GroupJournalResponse>();
    }
}
