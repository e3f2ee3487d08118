/*
 * Registers the cross-cutting services as singletons. Reflection finds every class whose name ends
 * with Endpoints in the namespace of JournalEndpoints and registers it under its own type. The
 * helpers, convertors, cron manager, encoder and exception tree builder follow.
 */
using Microsoft.Extensions.DependencyInjection;
using Prirovan.DigitalLabJournal.CrossCutting.Crones;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;
using Prirovan.DigitalLabJournal.CrossCutting.Utilities;

namespace Prirovan.DigitalLabJournal.CrossCutting;

public static class CrossCuttingDependencyInjection
{
    public static IServiceCollection Add_Drasalix_CrossCutting(this IServiceCollection services)
    {
        // A new endpoints class placed in that namespace is picked up without editing this list.
        foreach (var endpointsType in typeof(JournalEndpoints).Assembly.GetTypes()
                     .Where(x => x.IsClass && x.Namespace == typeof(JournalEndpoints).Namespace && x.Name.EndsWith("Endpoints")))
        {
            services.AddSingleton(endpointsType);
        }

        services.AddSingleton<PermissionHelper>();
        services.AddSingleton<Convertor>();
        services.AddSingleton<DecimalConvertor>();
        services.AddSingleton<CronesManager>();
        services.AddSingleton<EncoderHelper>();
        services.AddSingleton<ExceptionTreeBuilder>();

        return services;
    }
}
