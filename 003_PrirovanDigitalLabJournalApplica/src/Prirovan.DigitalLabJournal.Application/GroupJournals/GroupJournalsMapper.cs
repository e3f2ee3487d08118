/*
 * Converts between group-journal link objects and journal IDs or responses. MapCreate asks the
 * repository for a new link object per journal ID and sets only its JournalId. Map pairs each link
 * with its journal from a supplied list and maps that journal through JournalsMapper.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Journals;

namespace Prirovan.DigitalLabJournal.Application.GroupJournals;

public sealed class GroupJournalsMapper
{
    private readonly JournalsMapper _journalsMapper;

    public GroupJournalsMapper(JournalsMapper journalsMapper)
    {
        _journalsMapper = journalsMapper;
    }

    public IEnumerable<IGroupJournalDbObject> MapCreate(IGroupJournalRepository groupJournalRepository, List<Guid> journalIds) =>
        journalIds.Select(journalId =>
        {
            var groupJournal = groupJournalRepository.GetInstance();
            groupJournal.JournalId = journalId;
            return groupJournal;
        }).ToList();

    public IEnumerable<GroupJournalResponse> Map(ICollection<IGroupJournalDbObject> groupJournals, IReadOnlyList<IJournalDbObject> journals) =>
        groupJournals.Select(groupJournal =>
        {
            // A link whose journal is absent from the list still yields a response with the ID,
            // but with a null Journal.
            var journal = journals.FirstOrDefault(j => j.Id == groupJournal.JournalId);
            return new GroupJournalResponse
            {
                Id = groupJournal.JournalId,
                Journal = journal is null ? null : _journalsMapper.Map(journal, null, null!, false)
            };
        }).ToList();
}
