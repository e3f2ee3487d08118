/*
 * Gathers the field validation messages for every public property of the form model into one list.
 * Messages not tied to a property are skipped.
 */
using Microsoft.AspNetCore.Components.Forms;

namespace Prirovan.DigitalLabJournal.Client.Extensions;

public static class EditContextExtensions
{
    public static IEnumerable<string> GetValidationMessagesForProperties(this EditContext editContext) =>
        editContext.Model.GetType().GetProperties()
            .SelectMany(property => editContext.GetValidationMessages(editContext.Field(property.Name)))
            .ToList();
}
