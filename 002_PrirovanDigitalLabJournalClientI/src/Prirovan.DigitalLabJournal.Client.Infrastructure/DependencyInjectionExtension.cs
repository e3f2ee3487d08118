/*
 * Registers the client infrastructure's services in the dependency injection container.
 * Add_Drasalix_Client_Infrastructure is the only public entry point. It first adds the
 * cross-cutting services, then calls private helpers for configuration, API services, API
 * managers, mappers and browser local storage. API services and managers are found by reflection
 * on this assembly instead of being listed by hand, so adding a class with the right name and
 * interface is enough to register it. A naming mismatch between an API service and its interface
 * throws during registration, which stops startup.
 */
using System.Reflection;
using Blazored.LocalStorage;
using Microsoft.Extensions.DependencyInjection;
using PSC.Blazor.Components.BrowserDetect;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.ErrorFeedback;
using Prirovan.DigitalLabJournal.Client.Infrastructure.ExpectedValueRanges;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Groups;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalColumns;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRows;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRowValues;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Services;
using Prirovan.DigitalLabJournal.Client.Infrastructure.TestEnvironment;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure;

public static class DependencyInjectionExtension
{
    public static IServiceCollection Add_Drasalix_Client_Infrastructure(this IServiceCollection services)
    {
        services.Add_Drasalix_CrossCutting();
        services.AddSingleton<ErrorFeedbackMapper>();
        services.Add_Configurations();
        services.Add_Api_Services();
        services.Add_Api_Managers();
        services.Add_Mappers();
        // Scoped, unlike the mappers and configuration singletons, so each scope gets its own
        // instance.
        services.AddScoped<SnackbarManagerApiExceptionProvider>();
        services.AddSingleton<IDateTimeOffsetProvider, ClientDateTimeOffsetProvider>();
        
        // Local storage is registered as a singleton through Blazored's dedicated extension
        // method.
        services.AddConfigureLocalStorage();

        return services;
    }

    private static IServiceCollection AddConfigureLocalStorage(this IServiceCollection services)
    {
        services.AddBlazoredLocalStorageAsSingleton();

        return services;
    }

    private static IServiceCollection Add_Api_Services(this IServiceCollection services)
    {
        // IsPublic is false for nested public types, so only top-level classes ending in
        // "ApiService" qualify. The generic ApiService matches this suffix too, so it needs an
        // IApiService in the abstractions assembly like every other service.
        List<Type> implementationClasses = typeof(AssemblyReference).Assembly
            .ExportedTypes.Where(x => x.IsClass && !x.IsAbstract && !x.IsInterface && x.IsPublic && x.Name.EndsWith("ApiService"))
            .ToList();

        // Interfaces come from the abstractions assembly, which is a different assembly from the
        // implementations scanned above.
        List<Type> interfaces = typeof(Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.AssemblyReference).Assembly
            .ExportedTypes
            .Where(x => x.IsInterface && x.IsPublic && x.Name.EndsWith("ApiService"))
            .ToList();

        foreach (var implementationType in implementationClasses)
        {
            // Pairing uses the exact, case-sensitive name with an "I" prefix. For example,
            // ViolationsApiService needs an interface named IViolationsApiService.
            var interfaceType = interfaces.FirstOrDefault(li => li.Name.Equals($"I{implementationType.Name}"));
            if (interfaceType != null)
            {
                services.AddTransient(interfaceType, implementationType);
            }
            else
            {
                // Throwing here makes a missing or misnamed interface fail at startup rather than
                // when a consumer is resolved.
                throw new Exception($"DI: Interface not found: I{implementationType.Name}");
            }
        }

        return services;
    }

    private static IServiceCollection Add_Api_Managers(this IServiceCollection services)
    {
        Assembly asm = typeof(AssemblyReference).Assembly;
        Type managerInterfaceType = typeof(IApiManager);

        // A class is picked only if its name ends in "Manager" and it implements IApiManager.
        // ViolationsManager and TestEnvironmentManager both qualify.
        foreach (Type type in asm
                     .ExportedTypes
                     .Where(x => x.IsClass && !x.IsAbstract && !x.IsInterface && x.IsPublic && x.Name.EndsWith("Manager") &&
                                 x.GetInterfaces().Contains(managerInterfaceType))
                     .ToList())
        {
            // Managers are registered as their concrete type only, so consumers inject the class
            // itself. Because they are transient, each resolution runs the constructor again.
            services.AddTransient(type);
        }

        return services;
    }

    private static IServiceCollection Add_Mappers(this IServiceCollection services)
    {
        services.AddSingleton<JournalVersionsMapper>();
        services.AddSingleton<JournalColumnsMapper>();
        services.AddSingleton<ExpectedValueRangesMapper>();
        services.AddSingleton<GroupsMapper>();
        services.AddSingleton<JournalRowsMapper>();
        services.AddSingleton<RowValuesMapper>();

        return services;
    }

    private static IServiceCollection Add_Configurations(this IServiceCollection services)
    {
        services.AddSingleton<TestEnvironmentConfiguration>();
        return services;
    }
}
