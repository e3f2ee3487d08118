/*
 * Shows either an account menu or a login chip, depending on whether the user is authenticated,
 * through AuthorizeView's Authorized and NotAuthorized fragments. For a signed-in user, the
 * AvatarUri and FullName claims are read from the authentication state. They feed both the avatar
 * that opens the menu and the PersonCard at the top of it, followed by links to the account page
 * and to logout. Link texts come from the injected string localizer, so their wording depends on
 * the resources available for LoginLinks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Linq;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Extensions;

namespace Prirovan.DigitalLabJournal.Client.Layouts.Components;

public class LoginLinks : ComponentBase
{
    [Inject] private IStringLocalizer<LoginLinks> _localizer { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Services.NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Contracts.Services.IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Helpers.ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Contracts.Managers.IAppStateManager _appStateManager { get; set; } = default!;
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // AuthorizeView picks which fragment to render from the cascaded authentication state and
        // switches between them when that state changes.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(0);
        // The fragment receives the current AuthenticationState as context and is rebuilt whenever
        // AuthorizeView renders. The claim lookups below therefore run on each such render, not
        // once.
        __builder.AddAttribute(1, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) =>
        {
            // FirstOrDefault takes the first claim of this type. When the user has none, the
            // null-conditional operator yields null and the activator falls back to the default
            // image.
            string? avatarUri = context.User.Claims.FirstOrDefault(c => c.Type == "AvatarUri")?.Value;
            string editTenantUserUri = "/account/editMyTenant/" + _navigationManager.GetTenantName();
            __builder2.OpenComponent<MudMenu>(2);
            __builder2.AddComponentParameter(3, "AnchorOrigin", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Origin>(Origin.BottomLeft));
            __builder2.AddComponentParameter(4, "Dense", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder2.AddComponentParameter(5, "Class", "mt-1 ml-4");
            __builder2.AddAttribute(6, "ActivatorContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                // IsNullOrWhiteSpace also treats an empty or blank claim value as missing. The two
                // branches differ only in the image source, and their distinct sequence numbers
                // keep Blazor from diffing one branch's avatar against the other's.
                if (!string.IsNullOrWhiteSpace(avatarUri))
                {
                    __builder3.OpenComponent<MudBlazor.MudAvatar>(7);
                    __builder3.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                    {
                        __builder4.OpenComponent<MudBlazor.MudImage>(9);
                        __builder4.AddComponentParameter(10, "Src", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(avatarUri));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                else
                {
                    __builder3.OpenComponent<MudBlazor.MudAvatar>(11);
                    __builder3.AddAttribute(12, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                    {
                        __builder4.OpenComponent<MudBlazor.MudImage>(13);
                        __builder4.AddComponentParameter(14, "Src", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("/user.png"));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
            }
            ));
            __builder2.AddAttribute(15, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<DigitalLabJournal.Client.Shared.PersonCard>(16);
                // A missing FullName claim passes null to PersonCard.
                __builder3.AddComponentParameter(17, "FullName", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(context.User.Claims.FirstOrDefault(c => c.Type == "FullName")?.Value));
                // PersonCard receives the raw claim value, so it gets null when the claim is
                // missing. The null-forgiving operator changes nothing at run time, and the
                // /user.png fallback above applies to the activator alone.
                __builder3.AddComponentParameter(18, "AvatarUri", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(avatarUri!));
                __builder3.AddComponentParameter(19, "Class", "mt-n2");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(20, "\r\n                ");
                __builder3.OpenComponent<MudBlazor.MudDivider>(21);
                __builder3.AddComponentParameter(22, "Class", "mb-2");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(23, "\r\n                ");
                __builder3.OpenComponent<MudBlazor.MudListItem<string>>(24);
                // Casting the LocalizedString yields its text. With the standard resource-based
                // localizer, an untranslated key comes back as the key itself, e.g. Account.
                __builder3.AddComponentParameter(25, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((string)_localizer["Account"]));
                __builder3.AddComponentParameter(26, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 6c1.1 0 2 .9 2 2s-.9 2-2 2-2-.9-2-2 .9-2 2-2m0 10c2.7 0 5.8 1.29 6 2H6c.23-.72 3.31-2 6-2m0-12C9.79 4 8 5.79 8 8s1.79 4 4 4 4-1.79 4-4-1.79-4-4-4zm0 10c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>"));
                // Href turns the item into a plain link, so choosing it navigates instead of
                // invoking a handler in this component.
                __builder3.AddComponentParameter(27, "Href", "/account/manage/index");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(28, "\r\n                ");
                __builder3.OpenComponent<MudBlazor.MudListItem<string>>(29);
                __builder3.AddComponentParameter(30, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((string)_localizer["Logout"]));
                __builder3.AddComponentParameter(31, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M11,7L9.6,8.4l2.6,2.6H2v2h10.2l-2.6,2.6L11,17l5-5L11,7z M20,19h-8v2h8c1.1,0,2-0.9,2-2V5c0-1.1-0.9-2-2-2h-8v2h8V19z\"/></g>"));
                // Logout happens by navigating to this path; this component clears no state
                // itself.
                __builder3.AddComponentParameter(32, "Href", "/account/Logout");
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        // Anonymous users see only this chip, which links to the login page with a localized
        // caption.
        __builder.AddAttribute(33, "NotAuthorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) =>
        {
            __builder2.OpenComponent<MudBlazor.MudChip<string>>(34);
            __builder2.AddComponentParameter(35, "Href", "/account/login");
            __builder2.AddComponentParameter(36, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M11,7L9.6,8.4l2.6,2.6H2v2h10.2l-2.6,2.6L11,17l5-5L11,7z M20,19h-8v2h8c1.1,0,2-0.9,2-2V5c0-1.1-0.9-2-2-2h-8v2h8V19z\"/></g>"));
            __builder2.AddComponentParameter(37, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::MudBlazor.Color>>(Color.Info));
            __builder2.AddAttribute(38, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.AddContent(39, (string)_localizer["Login"]);
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}
