/*
 * Reads the entry assembly's informational version, or this library's when there is no entry
 * assembly, and keeps only the part before the first '+', dropping build metadata; without the
 * attribute it returns an empty string.
 */
using System.Reflection;

namespace Prirovan.DigitalLabJournal.CrossCutting;

public static class VersionsHelper
{
    public static string GetVersionsnummer()
    {
        var version = (Assembly.GetEntryAssembly() ?? typeof(VersionsHelper).Assembly)
            .GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? string.Empty;

        return version.Split('+')[0];
    }
}
