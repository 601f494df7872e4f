using UnityEngine;
using Core.Json;

/// <summary>
/// Exposes the characters JSON for editing in the inspector.
/// </summary>
public class CharactersConfigurator : AbstractConfigurator
{
    /// <summary>
    /// The characters json.
    /// </summary>
    [Space(5)]
    public CharactersJson characters;
}
