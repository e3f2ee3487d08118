// Stand-in plumbing for Telerik UI for Blazor's grid: how columns and pager settings register with their TelerikGrid.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

internal interface IGridOwner
{
    void Add(IComponent part);
    void Remove(IComponent part);
    void Refresh();
}
