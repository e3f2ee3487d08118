/*
 * Registers the SQLite-backed ApplicationDbContext, the service locators, the seeder and the
 * clock, and seeds the database at startup. AddPersistence must run on the service collection
 * before the app is built, while InitializeDatabaseAsync runs afterwards on the built provider.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Server.Services;

namespace Prirovan.DigitalLabJournal.Server.Persistence;

internal static class PersistenceSetup
{
    public static IServiceCollection AddPersistence(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddDbContext<ApplicationDbContext>((provider, options) =>
        {
            // A relative database file lies in the server's content root, wherever the server is started from.
            var connection = new SqliteConnectionStringBuilder(configuration.GetConnectionString("DefaultConnection"));
            // Path.Combine returns the second part unchanged when it is rooted, so an absolute
            // DataSource is kept as it is.
            connection.DataSource = Path.Combine(provider.GetRequiredService<IHostEnvironment>().ContentRootPath, connection.DataSource);
            options.UseSqlite(connection.ToString());
        });
        // Resolves the interface to the same scoped context instance, so all code in one scope
        // shares one change tracker and one SaveChanges.
        services.AddScoped<IApplicationDbContext>(provider => provider.GetRequiredService<ApplicationDbContext>());
        services.AddScoped<IJournalServiceLocator, JournalServiceLocator>();
        services.AddScoped<IIdentitiesServiceLocator, IdentitiesServiceLocator>();
        services.AddScoped<IDatabaseSeeder, DatabaseSeeder>();
        services.AddSingleton<IDateTimeOffsetProvider, ServerDateTimeOffsetProvider>();

        return services;
    }

    public static async Task InitializeDatabaseAsync(this IServiceProvider services)
    {
        // The seeder and the context are scoped, so they are resolved from a scope created here
        // and not from the root provider.
        await using var scope = services.CreateAsyncScope();
        await scope.ServiceProvider.GetRequiredService<IDatabaseSeeder>().Initialize();
    }
}
