/*
 * Builds the Blazor authentication state from the access token kept in local storage by decoding
 * the token's payload into claims. GetAuthenticationStateAsync reads storage again on each call.
 * NotifyUserAuthentication and NotifyUserLogout push a new state straight to subscribers without
 * reading storage.
 */
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Providers;

public sealed class AuthStateProvider : AuthenticationStateProvider
{
    /// <summary>
    /// Maps short JWT claim names to .NET claim types, so Identity.Name and IsInRole work with the
    /// name and role types passed in CreateState. Names not in this map are kept unchanged as the
    /// claim type.
    /// </summary>
    private static readonly Dictionary<string, string> ShortClaimTypes = new()
    {
        ["email"] = ClaimTypes.Email,
        ["unique_name"] = ClaimTypes.Name,
        ["name"] = ClaimTypes.Name,
        ["nameid"] = ClaimTypes.NameIdentifier,
        ["role"] = ClaimTypes.Role
    };

    /// <summary>
    /// Shared unauthenticated state: an identity created without an authentication type reports
    /// IsAuthenticated as false.
    /// </summary>
    private static readonly AuthenticationState Anonymous = new(new ClaimsPrincipal(new ClaimsIdentity()));

    private readonly ILocalStorageService _localStorageService;

    public AuthStateProvider(ILocalStorageService localStorageService)
    {
        _localStorageService = localStorageService;
    }

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var token = await _localStorageService.GetItemAsync<string>(nameof(AppLocalStorage.AccessToken));

        return string.IsNullOrWhiteSpace(token) ? Anonymous : CreateState(token);
    }

    public void NotifyUserAuthentication(string token) =>
        NotifyAuthenticationStateChanged(Task.FromResult(CreateState(token)));

    public void NotifyUserLogout() => NotifyAuthenticationStateChanged(Task.FromResult(Anonymous));

    private static AuthenticationState CreateState(string token)
    {
        var identity = new ClaimsIdentity(ParseClaims(token), "jwt", ClaimTypes.Name, ClaimTypes.Role);
        return new AuthenticationState(new ClaimsPrincipal(identity));
    }

    private static IEnumerable<Claim> ParseClaims(string token)
    {
        // A token with fewer than two dot-separated parts yields no claims. The identity still
        // gets the jwt authentication type.
        var parts = token.Split('.');
        if (parts.Length < 2)
            yield break;

        // JWT segments are base64url, so + and / are restored and the text is padded to a multiple
        // of four. For example, a length of 22 gets (4 - 22 % 4) % 4 = 2 '=' characters, and a
        // length of 24 gets none.
        var payload = parts[1].Replace('-', '+').Replace('_', '/');
        payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');

        // Invalid base64 or JSON throws here. Because the method is an iterator, the exception
        // surfaces when the ClaimsIdentity constructor enumerates the claims in CreateState.
        using var document = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));

        foreach (var property in document.RootElement.EnumerateObject())
        {
            var type = ShortClaimTypes.GetValueOrDefault(property.Name, property.Name);

            // An array value, such as several roles, becomes one claim per element, all with the
            // same type.
            if (property.Value.ValueKind == JsonValueKind.Array)
            {
                foreach (var item in property.Value.EnumerateArray())
                    yield return new Claim(type, item.ToString());
            }
            else
            {
                // A non-array value, including a number or a nested object, is stored as its text.
                yield return new Claim(type, property.Value.ToString());
            }
        }
    }
}
