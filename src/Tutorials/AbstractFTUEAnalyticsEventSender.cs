using UnityEngine;
using ObnoNex.AppManager;

/// <summary>
/// Sends one step of the first-time funnel to analytics (GameAction_FTUE_Step with the step's name
/// and number and the configured FTUE version). Subclasses call Send when their step happens. Steps
/// left out of the configured step list (when there is one) are not sent.
/// </summary>
public abstract class AbstractFTUEAnalyticsEventSender : MonoBehaviour
{
	public FTUEStepsData.FTUEStepId stepId;

	protected void Send()
	{
		if (stepId == FTUEStepsData.FTUEStepId.NONE || !DordaTo.IsInstanceValid)
		{
			return;
		}
		DordaTo dordaTo = DordaTo.Instance;
		if (dordaTo.analyticsController == null || dordaTo.analyticsController.analyticsManager == null)
		{
			return;
		}

		string version = "1";
		string stepName = stepId.ToString();
		Core.Json.FTUEConfig config = dordaTo.configuration != null && dordaTo.configuration.analytics != null ? dordaTo.configuration.analytics.GetFTUEConfig() : null;
		if (config != null)
		{
			version = config.ftueVersion;
			if (config.ftueSteps != null && config.ftueSteps.Length > 0 && System.Array.IndexOf(config.ftueSteps, stepName) < 0)
			{
				return;
			}
		}

		AnalyticsManager analytics = dordaTo.analyticsController.analyticsManager;
		analytics.GameAction_FTUE_Step(analytics.GetUserId(), version, stepName.ToLower(), ((int)stepId).ToString());
	}
}
