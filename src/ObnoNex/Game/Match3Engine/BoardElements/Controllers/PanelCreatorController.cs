using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the level's rectangular cage panels on the board when it starts: one copy of
/// cagePanelPrefab per configuration (a bare CagePanel when there is no prefab), under this
/// controller.
/// </summary>
public class PanelCreatorController : AbstractBoardController
{
	public GameObject cagePanelPrefab;
	public List<CagePanelConfiguration> cagePanels = new List<CagePanelConfiguration>();

	private readonly List<CagePanel> createdPanels = new List<CagePanel>();

	public List<CagePanel> CreatedPanels { get { return createdPanels; } }

	public override void InitComponent()
	{
		base.InitComponent();
		// Lower layers first, so upper panels cover them.
		List<CagePanelConfiguration> ordered = new List<CagePanelConfiguration>(cagePanels);
		ordered.RemoveAll(conf => conf == null);
		ordered.Sort((a, b) => a.layer.CompareTo(b.layer));

		foreach (CagePanelConfiguration conf in ordered)
		{
			GameObject panelGo = cagePanelPrefab != null ? Instantiate(cagePanelPrefab, transform) : new GameObject("CagePanel");
			panelGo.name = string.Format("CagePanel [{0},{1}]", conf.originRow, conf.originColumn);
			panelGo.transform.SetParent(transform, true);
			CagePanel panel = panelGo.GetComponent<CagePanel>();
			if (panel == null)
			{
				panel = panelGo.AddComponent<CagePanel>();
			}
			panel.InitComponent(conf);
			// The hits left, counted down on the panel's counter.
			panel.ShowUICounter();
			createdPanels.Add(panel);
		}
	}
}
