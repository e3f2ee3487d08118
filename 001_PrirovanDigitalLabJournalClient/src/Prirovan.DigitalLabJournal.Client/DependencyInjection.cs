/*
 * Extension methods that register the client's authorization policies, its configuration object
 * and its FluentValidation validators on an IServiceCollection. Add_Policies resolves
 * PermissionHelper from a provider built over the registrations made so far, so it depends on the
 * order of calls. The other two methods only add registrations. The validator factories registered
 * here return validators whose data-type rules come from the list passed in when the factory is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Prirovan.DigitalLabJournal.Application;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Validation;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Configuration;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;

namespace Prirovan.DigitalLabJournal.Client;

public static class DependencyInjection
{
    public static IServiceCollection Add_Policies(this IServiceCollection services)
    {
        // BuildServiceProvider creates a separate provider from the registrations present at this
        // moment, so PermissionHelper must already be registered or GetRequiredService throws.
        var permissionHelper = services.BuildServiceProvider().GetRequiredService<PermissionHelper>();
        var allPermissions = permissionHelper.GetPermissions();
        var hostTenantPermissions = permissionHelper.GetHostTenantPermissions();

        var permissions = new List<string>();
        permissions.AddRange(allPermissions);
        permissions.AddRange(hostTenantPermissions);

        services.AddAuthorizationCore(options =>
        {
            // Each permission string becomes a policy of the same name, and that policy passes
            // only when the user has a "permissions" claim with exactly that value.
            foreach (var permission in permissions)
                options.AddPolicy(permission, policy => policy.RequireClaim("permissions", permission));
        });

        return services;
    }

    public static IServiceCollection AddConfiguration(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        var appConfig = ClientAppConfiguration.Create(configuration);
        // The object is built once, here, from configuration, and the singleton hands out this
        // same instance on every resolve.
        services.AddSingleton(_ => appConfig);

        return services;
    }

    public static IServiceCollection AddValidators(this IServiceCollection services)
    {
        // Scans the assembly of AssemblyReference and registers each validator it finds as scoped,
        // skipping any validator that implements IServerSideValidation.
        services.AddValidatorsFromAssembly(typeof(AssemblyReference).Assembly, ServiceLifetime.Scoped,
            filter => !filter.ValidatorType.GetInterfaces().Contains(typeof(IServerSideValidation)));

        services.AddScoped<ColumnApiRequestBasicValidator>();

        // The factory resolves the scoped validator, adds its data-type rules from the given list
        // and returns it. It returns null if no validator is registered. Within one scope, every
        // call returns the same instance.
        services.AddScoped<Func<IEnumerable<DataTypeResponse>, ColumnApiRequestBasicValidator>>(provider => dataTypes =>
        {
            var v = provider.GetService<ColumnApiRequestBasicValidator>();
            v?.InitDataTypeRelatedRules(dataTypes);

            return v;
        });

        services.AddScoped<AddJournalVersionBasicValidator>();
        services
            .AddScoped<Func<IEnumerable<DataTypeResponse>, AddJournalVersionBasicValidator>>(provider => dataTypes =>
            {
                var v = provider.GetService<AddJournalVersionBasicValidator>();
                v?.InitDataTypeRelatedRules(dataTypes);

                return v;
            });

        services.AddScoped<EditJournalVersionBasicValidator>();
        services
            .AddScoped<Func<IEnumerable<DataTypeResponse>, EditJournalVersionBasicValidator>>(provider => dataTypes =>
            {
                var v = provider.GetService<EditJournalVersionBasicValidator>();
                v?.InitDataTypeRelatedRules(dataTypes);

                return v;
            });

        return services;
    }
}
