/*
 * Configurator component that holds a list of SwrvePromotionJson entries as a serialized field.
 */
using Core.Json;
using System.Collections.Generic;
using UnityEngine;

public class SwrvePromotionConfigurator : AbstractConfigurator
{
    [Space(5)]
    public List<SwrvePromotionJson> swrvePromotions;
}
