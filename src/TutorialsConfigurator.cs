/*
 * Configurator component that holds a TutorialsDataJson as a serialized field.
 */
using Core.Json;
using UnityEngine;

public class TutorialsConfigurator : AbstractConfigurator
{
    [Space(5)]
    public TutorialsDataJson tutorials;
}
