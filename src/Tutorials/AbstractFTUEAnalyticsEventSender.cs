using UnityEngine;
using ObnoNex.AppManager;

/// <summary>
/// Sends one step of the first-time funnel to analytics (GameAction_FTUE_Step with the step's name
/// and number and the configured FTUE version). Subclasses call Send when their step happens. Steps
/// left out of the configured step list (when there is one) are not sent. The save keeps the next
/// step and whether the funnel is done, so a step goes once: the first one sent starts the funnel
/// (GameAction_FTUE_Start), the last configured one ends it (GameAction_FTUE_End).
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

		SaveGame.Areas.Analytics saved = dordaTo.memoryCard.analytics;
		if (saved.FtueFinished || (int)stepId < saved.FtueNextStep)
		{
			return;
		}

		AnalyticsManager analytics = dordaTo.analyticsController.analyticsManager;
		if (saved.FtueNextStep == 0)
		{
			analytics.GameAction_FTUE_Start(analytics.GetUserId(), version);
		}
		analytics.GameAction_FTUE_Step(analytics.GetUserId(), version, stepName.ToLower(), ((int)stepId).ToString());
		saved.FtueNextStep = (int)stepId + 1;
		bool lastStep = config != null && config.ftueSteps != null && config.ftueSteps.Length > 0 ? stepName == config.ftueSteps[config.ftueSteps.Length - 1] : stepId == FTUEStepsData.FTUEStepId.LEVEL_8_COMPLETE;
		if (lastStep)
		{
			saved.FtueFinished = true;
			analytics.GameAction_FTUE_End(analytics.GetUserId(), version);
		}
	}
}
