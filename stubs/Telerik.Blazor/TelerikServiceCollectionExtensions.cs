// Stand-in for Telerik UI for Blazor's AddTelerikBlazor(): the stand-in components need no services.
using Microsoft.Extensions.DependencyInjection;

namespace Telerik.Blazor.Services;

public static class TelerikServiceCollectionExtensions
{
    public static IServiceCollection AddTelerikBlazor(this IServiceCollection services) => services;
}
