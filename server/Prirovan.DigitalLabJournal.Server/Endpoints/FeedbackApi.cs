/*
 * Maps the changelog list and both error-feedback posts onto their managers, all open to anonymous
 * callers, with ToHttpResult turning each result into a response.
 */
using Prirovan.DigitalLabJournal.Application.Changelogs;
using Prirovan.DigitalLabJournal.Application.ErrorFeedback;
using Prirovan.DigitalLabJournal.Server.Web;

namespace Prirovan.DigitalLabJournal.Server.Endpoints;

/// <summary>Routes of <see cref="CrossCutting.Endpoints.ChangelogsEndpoints"/> and <see cref="CrossCutting.Endpoints.FeedbackEndpoints"/>;
/// open without log-in, as the changelog and the error page are.</summary>
internal static class FeedbackApi
{
    public static IEndpointRouteBuilder MapFeedbackApi(this IEndpointRouteBuilder api)
    {
        api.MapGet("changelogs", (ChangelogManager manager) => manager.GetAllVersions().ToHttpResult()).AllowAnonymous();
        // The path matches FeedbackEndpoints.PostAutomaticFeedback and the JSON body binds to the
        // request type; user feedback below works the same way.
        api.MapPost("errorfeedback/automatic", (SendAutomaticErrorFeedbackApiRequest request, ErrorFeedbackManager manager) =>
            manager.SendAutomaticFeedback(request).ToHttpResult()).AllowAnonymous();
        api.MapPost("errorfeedback/user", (SendUserErrorFeedbackApiRequest request, ErrorFeedbackManager manager) =>
            manager.SendUserFeedback(request).ToHttpResult()).AllowAnonymous();

        return api;
    }
}
