/*
 * Computes display values for the app bar when it is constructed. The client version is always
 * set. The CSS class, environment name and tenant name are set only outside Production and
 * otherwise stay empty strings. The values are computed once, so they reflect the configuration
 * and navigation state at the moment of resolution.
 */
using Microsoft.AspNetCore.Components;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Extensions;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.TestEnvironment;

public sealed class TestEnvironmentManager : IApiManager
{
    private readonly TestEnvironmentConfiguration _testEnvironmentConfiguration;
    private readonly NavigationManager _navigationManager;
    public string AppBarClass { get; set; } = string.Empty;
    public string EnvironmentName { get; set; } = string.Empty;
    public string ClientAppVersion { get; set; } = string.Empty;
    public string TenantName { get; set; } = string.Empty;

    public TestEnvironmentManager(TestEnvironmentConfiguration configuration, NavigationManager navigationManager)
    {
        _testEnvironmentConfiguration = configuration;
        _navigationManager = navigationManager;
        
        ConfigureEnvironmentSettings();
    }

    private void ConfigureEnvironmentSettings()
    {
        SetClientAppVersion();
        // Production returns early, so the app bar keeps no marker class and shows no environment
        // name or tenant name.
        if (_testEnvironmentConfiguration.IsProduction)
        {
            return;
        }

        SetAppBarClass();
        SetEnvironmentName();
        SetTenantName();
    }

    private void SetAppBarClass()
    {
        // A name other than Test or Development leaves AppBarClass empty, but the environment name
        // and tenant name are still filled in.
        if (_testEnvironmentConfiguration.IsTest)
        {
            AppBarClass = "test-nav-bar";
        }
        else if (_testEnvironmentConfiguration.IsDevelopment)
        {
            AppBarClass = "development-nav-bar";
        }
    }

    private void SetEnvironmentName()
    {
        EnvironmentName = _testEnvironmentConfiguration.EnvironmentName;
    }

    private void SetClientAppVersion()
    {
        ClientAppVersion = VersionsHelper.GetVersionsnummer();
    }

    private void SetTenantName()
    {
        // Tenant is read from the NavigationManager only here, so it does not follow later
        // navigation within the same instance.
        TenantName = _navigationManager.GetTenantName();
    }
}
