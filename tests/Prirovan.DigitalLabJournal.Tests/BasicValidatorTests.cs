/*
 * Checks that AddJournalBasicValidator rejects an add-journal request with an empty Name,
 * reporting exactly one error, on Name.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Prirovan.DigitalLabJournal.Application.Journals;

namespace Prirovan.DigitalLabJournal.Tests;

public class BasicValidatorTests
{
    [Fact]
    public void Add_journal_without_name_fails_on_the_name()
    {
        // The localizer reads resources through a ResourceManager factory with default options.
        // Only the property name of the error is asserted, so the message text doesn't matter.
        var localizer = new StringLocalizer<AddJournalApiRequest>(
            new ResourceManagerStringLocalizerFactory(Options.Create(new LocalizationOptions()), NullLoggerFactory.Instance));
        // QMCode and DepartmentId are filled so that the only failing rule is the one on Name.
        var request = new AddJournalApiRequest { Name = "", QMCode = "QM-1", DepartmentId = Guid.NewGuid() };

        var result = new AddJournalBasicValidator(localizer).Validate(request);

        Assert.False(result.IsValid);
        var error = Assert.Single(result.Errors);
        Assert.Equal(nameof(AddJournalApiRequest.Name), error.PropertyName);
    }
}
