/*
 * Builds the web host by registering the application, persistence, identity, web and storage
 * services, then initializes the database, sets up the request pipeline and routes, and runs.
 */
using Prirovan.DigitalLabJournal.Application;
using Prirovan.DigitalLabJournal.Application.Common.Contracts;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Storage;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.Server.Endpoints;
using Prirovan.DigitalLabJournal.Server.Identity;
using Prirovan.DigitalLabJournal.Server.Persistence;
using Prirovan.DigitalLabJournal.Server.Services;
using Prirovan.DigitalLabJournal.Server.Services.Storage;
using Prirovan.DigitalLabJournal.Server.Web;

var builder = WebApplication.CreateBuilder(args);

builder.Services.Add_Drasalix_Application();
builder.Services.Add_Drasalix_CrossCutting();
builder.Services.AddPersistence(builder.Configuration);
builder.Services.AddIdentityAndTokens(builder.Configuration);
builder.Services.AddExternalLogin(builder.Configuration);
builder.Services.AddApiWeb();
builder.Services.AddScoped<IEmailService, PickupDirectoryEmailService>();
builder.Services.AddScoped<IStorageFactory, StorageFactory>();
builder.Services.AddScoped<IStorageProvider, StorageProvider>();

var app = builder.Build();

// The database is initialized before the pipeline is set up and before the app starts listening.
await app.Services.InitializeDatabaseAsync();

// This is first in the pipeline, so errors from every later step pass through it.
app.UseApiErrors();
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseUploadedFiles();
// Authentication runs before authorization so that authorization sees the signed-in user; static
// and uploaded files are served before both.
app.UseAuthentication();
app.UseAuthorization();

app.MapGet("api/health", () => Results.Ok());
app.MapApi();
// Non-file paths that match no endpoint get index.html, so the client app handles its own routes;
// the next fallback also covers file-like paths under account/.
app.MapFallbackToFile("index.html");
app.MapFallbackToFile("account/{**path}", "index.html");

app.Run();

public partial class Program;
