/*
 * Builds a 16-character password from cryptographic randomness. One character is drawn from each
 * of the four groups so every group appears, and twelve more come from all groups joined. A
 * shuffle then moves the guaranteed characters to random positions.
 */
using System.Security.Cryptography;

namespace Prirovan.DigitalLabJournal.Application.Services;

public sealed class PasswordGeneratorService
{
    private const int Length = 16;
    private static readonly string[] CharacterGroups =
        ["ABCDEFGHJKLMNPQRSTUVWXYZ", "abcdefghijkmnopqrstuvwxyz", "23456789", "!@#$%&*?-_+="];

    public string GenerateRandomPassword()
    {
        var allCharacters = string.Concat(CharacterGroups);
        var password = CharacterGroups
            .Select(group => group[RandomNumberGenerator.GetInt32(group.Length)])
            .Concat(Enumerable.Range(0, Length - CharacterGroups.Length)
                .Select(_ => allCharacters[RandomNumberGenerator.GetInt32(allCharacters.Length)]))
            .ToArray();

        RandomNumberGenerator.Shuffle(password.AsSpan());

        return new string(password);
    }
}
