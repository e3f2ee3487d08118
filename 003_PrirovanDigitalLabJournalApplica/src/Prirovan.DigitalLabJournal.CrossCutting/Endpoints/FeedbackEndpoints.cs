/*
 * Supplies the two fixed relative routes for posting automatically captured and user-written error
 * feedback.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class FeedbackEndpoints
{
    public string PostAutomaticFeedback() => "errorfeedback/automatic";
    public string PostUserFeedback() => "errorfeedback/user";
}
