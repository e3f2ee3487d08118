/*
 * Holds two avatar strings and a callback, all supplied by the parent component.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Shared;

public partial class AvatarViewer
{
    [Parameter] public string AvatarUri { get; set; }
    [Parameter] public string AvatarImageSrc { get; set; }
    /// <summary>
    /// A callback the parent never sets stays a default EventCallback.
    /// </summary>
    [Parameter] public EventCallback OnAvatarCleared { get; set; }
}
