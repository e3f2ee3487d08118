/*
 * Runs the whole web app in memory on its own temporary SQLite file and file directory, with
 * config overrides that seed an admin account and send mails and uploads into that directory. The
 * token lifetime and Azure connection string are overridden only when a test sets them. Tests
 * reach the server through an ApiService whose client factory hands out in-memory clients,
 * optionally carrying a bearer token. Helpers decode a token's payload and read the single mail
 * sent to a recipient. Disposal stops the host before deleting the database file and directory.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Services;

namespace Prirovan.DigitalLabJournal.Tests.Server;

/// <summary>The whole server on a fresh SQLite file, seeded as on a first start.</summary>
public sealed class ServerFactory : WebApplicationFactory<Program>
{
    public const string AdminEmail = "admin@digitallabjournal.local";
    public const string AdminPassword = "Admin123!";

    /// <summary>
    /// A new GUID per instance keeps parallel factories from sharing one database file.
    /// </summary>
    private readonly string _databasePath = Path.Combine(Path.GetTempPath(), $"digitallabjournal-tests-{Guid.NewGuid():N}.db");

    /// <summary>Where this server writes its mails (.eml) and uploaded files.</summary>
    public string FilesDirectory { get; } = Path.Combine(Path.GetTempPath(), $"digitallabjournal-tests-{Guid.NewGuid():N}");

    public TimeSpan? AccessTokenLifetime { get; init; }

    public string? AzureConnectionString { get; init; }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // Pooling=false lets connections really close, so no pooled handle keeps the file open
        // when Dispose deletes it.
        builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={_databasePath};Pooling=false");
        builder.UseSetting("Seed:AdminEmail", AdminEmail);
        builder.UseSetting("Seed:AdminPassword", AdminPassword);
        builder.UseSetting("Email:PickupDirectory", Path.Combine(FilesDirectory, "mails"));
        builder.UseSetting("Files:UploadPath", Path.Combine(FilesDirectory, "uploads"));
        if (AccessTokenLifetime is not null)
        {
            // TimeSpan.ToString gives the constant format, such as 00:00:05 for five seconds,
            // which configuration binding reads back.
            builder.UseSetting("Jwt:AccessTokenLifetime", AccessTokenLifetime.Value.ToString());
        }

        if (AzureConnectionString is not null)
        {
            builder.UseSetting("Files:AzureConnectionString", AzureConnectionString);
        }
    }

    /// <summary>The client's own transport (002 ApiService), its "DefaultClient" pointed at this server.</summary>
    public ApiService CreateApiService(string? accessToken = null) => new(new ClientFactory(this, accessToken));

    public static JsonElement ReadTokenPayload(string accessToken)
    {
        // Takes the middle JWT segment and turns base64url into standard base64.
        var payload = accessToken.Split('.')[1].Replace('-', '+').Replace('_', '/');
        // Pads to a multiple of four, so length 10 gets two '=' and length 12 gets none.
        payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
        return JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload))).RootElement;
    }

    /// <summary>The mail's text with its quoted-printable encoding undone.</summary>
    public string ReadMail(string to)
    {
        // Fails the test unless exactly one mail file contains the recipient's To header.
        var mail = Assert.Single(Directory.GetFiles(Path.Combine(FilesDirectory, "mails")).Select(File.ReadAllText), m => m.Contains($"To: {to}"));
        // Removes soft line breaks first, then turns each =XX into one char per byte, so "=3D"
        // becomes "=".
        return Regex.Replace(mail.Replace("=\r\n", string.Empty), "=([0-9A-F]{2})", m => ((char)Convert.ToByte(m.Groups[1].Value, 16)).ToString());
    }

    protected override void Dispose(bool disposing)
    {
        // The host is disposed first so the files are released before deletion.
        base.Dispose(disposing);
        File.Delete(_databasePath);
        if (Directory.Exists(FilesDirectory))
        {
            Directory.Delete(FilesDirectory, true);
        }
    }

    private sealed class ClientFactory(ServerFactory factory, string? accessToken) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name)
        {
            // The requested name is ignored, and every call builds a new client rooted at /api/.
            var client = factory.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("http://localhost/api/") });
            if (accessToken is not null)
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }

            return client;
        }
    }
}
