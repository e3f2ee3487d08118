/*
 * Carries the text a user writes about an error, tied by ErrorIdentifier to the automatic report
 * for that error.
 */
namespace Prirovan.DigitalLabJournal.Application.ErrorFeedback;

public sealed record SendUserErrorFeedbackApiRequest(Guid ErrorIdentifier, string Feedback);
