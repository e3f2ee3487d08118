/*
 * Checks the server's two ways of turning outcomes into HTTP responses without sending a request:
 * Result<string> values through ToHttpResult, and exceptions through ApiExceptionHandler. Each
 * runs against a DefaultHttpContext whose body is a MemoryStream and is then read back. The theory
 * data pairs each input with its expected status and, for results, the exact JSON body.
 */
using System.Text.Json;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Exceptions;
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;
using Prirovan.DigitalLabJournal.Server.Web;

namespace Prirovan.DigitalLabJournal.Tests.Server;

public sealed class ApiMappingTests : IClassFixture<ServerFactory>
{
    private readonly ServerFactory _factory;

    public ApiMappingTests(ServerFactory factory) => _factory = factory;

    /// <summary>
    /// Bodies are compared as exact strings, so property order, camelCase names and the null
    /// innerException all matter; NoContent writes an empty body although it holds a value.
    /// </summary>
    public static TheoryData<Result<string>, int, string> Results => new()
    {
        { Result<string>.Response.Created("a"), 201, """{"payload":"a"}""" },
        { Result<string>.Response.NoContent("a"), 204, "" },
        { Result<string>.Response.BadRequest("m"), 400, """{"title":"Bad Request","status":400,"errorMessage":"m","innerException":null,"validationErrors":[{"name":"","reason":"m"}]}""" }
    };

    /// <summary>
    /// Each exception is paired with its expected status; the two validation-style exceptions carry
    /// one failure each, which the test counts.
    /// </summary>
    public static TheoryData<Exception, int> Exceptions => new()
    {
        { new NotFoundException("m"), 404 },
        { new JournalLockedException("m"), 410 },
        { new VersionOnReleasedException("m"), 400 },
        { new ApplicationResultException(new Dictionary<string, string> { ["Name"] = "required" }), 400 },
        { new ValidationException([new ValidationFailure("Columns[0].Name", "required")]), 400 },
        { new InvalidOperationException("m", new Exception("inner")), 500 }
    };

    [Theory]
    [MemberData(nameof(Results))]
    public async Task Result_kinds_map_to_status_and_wire_format(Result<string> result, int status, string body)
    {
        var context = CreateContext();

        await result.ToHttpResult().ExecuteAsync(context);

        Assert.Equal(status, context.Response.StatusCode);
        Assert.Equal(body, await ReadBody(context));
    }

    [Theory]
    [MemberData(nameof(Exceptions))]
    public async Task Exceptions_map_to_status_and_wire_format(Exception exception, int status)
    {
        var context = CreateContext();

        Assert.True(await new ApiExceptionHandler(NullLogger<ApiExceptionHandler>.Instance).TryHandleAsync(context, exception, CancellationToken.None));

        Assert.Equal(status, context.Response.StatusCode);
        var error = JsonDocument.Parse(await ReadBody(context)).RootElement;
        Assert.Equal(status, error.GetProperty("status").GetInt32());
        if (exception is ApplicationResultException or ValidationException)
        {
            Assert.Equal(1, error.GetProperty("validationErrors").GetArrayLength());
        }
        else
        {
            // For a 500 the handler must hide details: errorMessage is a fixed text and
            // innerException is null, while other statuses echo the exception's and inner
            // exception's messages.
            var serverError = status == StatusCodes.Status500InternalServerError;
            Assert.Equal(serverError ? "An unexpected error occurred." : exception.Message, error.GetProperty("errorMessage").GetString());
            Assert.Equal(serverError ? null : exception.InnerException?.Message, error.GetProperty("innerException").GetString());
        }
    }

    /// <summary>
    /// RequestServices is a new scope of the test server's services, because executing an IResult
    /// resolves services from the context.
    /// </summary>
    private DefaultHttpContext CreateContext() => new()
    {
        RequestServices = _factory.Services.CreateScope().ServiceProvider,
        Response = { Body = new MemoryStream() }
    };

    private static async Task<string> ReadBody(HttpContext context)
    {
        // The body is rewound because writing left its position at the end.
        context.Response.Body.Position = 0;
        return await new StreamReader(context.Response.Body).ReadToEndAsync();
    }
}
