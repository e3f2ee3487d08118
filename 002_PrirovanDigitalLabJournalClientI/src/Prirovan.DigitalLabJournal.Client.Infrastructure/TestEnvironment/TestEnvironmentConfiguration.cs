/*
 * Reads the "EnvironmentName" setting once, when the object is constructed, and exposes
 * case-insensitive checks for Production, Test and Development. A missing or blank setting throws
 * ArgumentException on construction. Any other value, such as "Staging", leaves all three flags
 * false.
 */
using Microsoft.Extensions.Configuration;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.TestEnvironment;

public sealed class TestEnvironmentConfiguration
{
    private const string _environmentConfigName = "EnvironmentName";
    private const string _productionModeName = "Production";
    private const string _developmentModeName = "Development";
    private const string _testModeName = "Test";
    
    public bool IsProduction => EnvironmentName.Equals(_productionModeName, StringComparison.OrdinalIgnoreCase);
    public bool IsTest => EnvironmentName.Equals(_testModeName, StringComparison.OrdinalIgnoreCase);
    public bool IsDevelopment => EnvironmentName.Equals(_developmentModeName, StringComparison.OrdinalIgnoreCase);
    
    public string EnvironmentName { get; private set; } = "";

    public TestEnvironmentConfiguration(IConfiguration configuration)
    {
        EnvironmentName = configuration[_environmentConfigName];
        ArgumentException.ThrowIfNullOrWhiteSpace(EnvironmentName, _environmentConfigName);
    }
}
