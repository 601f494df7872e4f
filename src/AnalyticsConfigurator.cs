/*
 * Extends the configurator base with an AnalyticsDataJson field that can be edited in the
 * inspector.
 */
using UnityEngine;
using Core.Json;

public class AnalyticsConfigurator : AbstractConfigurator {

    [Space(5f)]
    public AnalyticsDataJson analytics;
}
