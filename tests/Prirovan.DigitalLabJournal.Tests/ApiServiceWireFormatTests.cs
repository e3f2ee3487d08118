using System.Net;
using System.Text;
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Services;

namespace Prirovan.DigitalLabJournal.Tests;

public class ApiServiceWireFormatTests
{
    [Fact]
    public async Task Success_body_yields_the_payload()
    {
        // The group sits under "payload". The test relies on ApiService unwrapping that member
        // into Payload rather than reading the whole body as a GroupResponse.
        var handler = new StubHandler(HttpStatusCode.OK, """{"payload":{"id":"6f1c2d4e-0000-0000-0000-000000000001","name":"Lab A"}}""");

        var response = await new ApiService(new StubFactory(handler)).Get<GroupResponse>("groups");

        Assert.True(response.IsSuccessStatusCode);
        Assert.Equal("Lab A", response.Payload.Name);
        Assert.Null(response.ApiErrorResponse);
        Assert.Equal("http://localhost/api/groups", handler.Request!.RequestUri!.ToString());
    }

    [Fact]
    public async Task Null_payload_is_a_success_without_payload()
    {
        var handler = new StubHandler(HttpStatusCode.OK, """{"payload":null}""");

        // The nullable type argument lets a JSON null payload come through as a null Payload.
        var response = await new ApiService(new StubFactory(handler)).Get<GroupResponse?>("groups/last");

        Assert.True(response.IsSuccessStatusCode);
        // A null payload still counts as success; the flag follows the status, not the presence of
        // data.
        Assert.Null(response.Payload);
    }

    [Fact]
    public async Task Error_body_yields_the_validation_errors()
    {
        var handler = new StubHandler(HttpStatusCode.BadRequest,
            """{"title":"Bad Request","status":400,"errorMessage":"Invalid","innerException":null,"validationErrors":[{"name":"Columns[0].Name","reason":"Required"}]}""");

        // GroupResponse serves as both request and response type here. The handler captures the
        // request body so its serialized form can be checked below.
        var response = await new ApiService(new StubFactory(handler)).Post<GroupResponse, GroupResponse>("groups", new GroupResponse { Name = "Lab A" });

        Assert.False(response.IsSuccessStatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal(400, response.ApiErrorResponse!.Status);
        Assert.Equal("Invalid", response.ApiErrorResponse.ErrorMessage);
        // Assert.Single fails unless exactly one validation error was parsed, and returns that
        // one.
        var error = Assert.Single(response.ApiErrorResponse.ValidationErrors!);
        Assert.Equal(("Columns[0].Name", "Required"), (error.Name, error.Reason));
        // This is a case-sensitive substring search, so it also fixes the casing of the serialized
        // property name in the request body.
        Assert.Contains("\"Name\":\"Lab A\"", handler.RequestBody);
    }

    [Fact]
    public async Task No_content_on_the_non_generic_delete_is_a_success()
    {
        // A null body means the response gets no content at all, as a 204 from a real server would
        // have.
        var handler = new StubHandler(HttpStatusCode.NoContent, null);

        var response = await new ApiService(new StubFactory(handler)).Delete("groups/6f1c2d4e-0000-0000-0000-000000000001");

        Assert.True(response.IsSuccessStatusCode);
        Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
        Assert.Equal(HttpMethod.Delete, handler.Request!.Method);
    }

    [Fact]
    public async Task Error_on_the_non_generic_delete_yields_the_error()
    {
        // This body has no validationErrors or innerException members; the error message must
        // still be read from the non-generic Delete.
        var handler = new StubHandler(HttpStatusCode.Locked, """{"title":"Locked","status":423,"errorMessage":"Journal has rows"}""");

        var response = await new ApiService(new StubFactory(handler)).Delete("journals/6f1c2d4e-0000-0000-0000-000000000001");

        Assert.False(response.IsSuccessStatusCode);
        Assert.Equal("Journal has rows", response.ApiErrorResponse!.ErrorMessage);
    }

    /// <summary>
    /// Keeps the last request and its body text so a test can inspect them after the call returns.
    /// </summary>
    private sealed class StubHandler(HttpStatusCode statusCode, string? body) : HttpMessageHandler
    {
        public HttpRequestMessage? Request { get; private set; }
        public string? RequestBody { get; private set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Request = request;
            // The body is read here, while the request is being sent, and stored as text for the
            // assertions.
            RequestBody = request.Content is null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
            var response = new HttpResponseMessage(statusCode);
            if (body is not null)
            {
                // Sent as application/json in UTF-8, the way the real API answers.
                response.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }

            return response;
        }
    }

    private sealed class StubFactory(HttpMessageHandler handler) : IHttpClientFactory
    {
        /// <summary>
        /// The client name is ignored, so every name gets the same handler and base address. With
        /// disposeHandler false, disposing a client leaves the shared handler usable, so it can
        /// serve every client ApiService creates and still be read by the test.
        /// </summary>
        public HttpClient CreateClient(string name) => new(handler, disposeHandler: false) { BaseAddress = new Uri("http://localhost/api/") };
    }
}
