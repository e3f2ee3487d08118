// Stand-in for the Telerik UI for Blazor namespaces the client imports without using a type from them.
namespace Telerik.Blazor.Components.Grid
{
    internal static class NamespaceMarker { }
}

namespace Telerik.Blazor.Components.Dropdowns
{
    internal static class NamespaceMarker { }
}
