using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the level's irregular cage panels on the board when it starts: one copy of
/// cagePanelPrefab per configuration, under this controller. Empty configurations are skipped.
/// </summary>
public class IrregularPanelCreatorController : AbstractBoardController
{
	public GameObject cagePanelPrefab;
	public List<IrregularCagePanelConfiguration> cagePanels = new List<IrregularCagePanelConfiguration>();

	private readonly List<IrregularCagePanel> createdPanels = new List<IrregularCagePanel>();

	public List<IrregularCagePanel> CreatedPanels { get { return createdPanels; } }

	public override void InitComponent()
	{
		base.InitComponent();
		List<IrregularCagePanelConfiguration> ordered = new List<IrregularCagePanelConfiguration>(cagePanels);
		ordered.RemoveAll(conf => conf == null || ((conf.pieces == null || conf.pieces.Count == 0) && !conf.useZones));
		ordered.Sort((a, b) => a.layer.CompareTo(b.layer));

		foreach (IrregularCagePanelConfiguration conf in ordered)
		{
			GameObject panelGo = cagePanelPrefab != null ? Instantiate(cagePanelPrefab, transform) : new GameObject("IrregularCagePanel");
			panelGo.transform.SetParent(transform, true);
			IrregularCagePanel panel = panelGo.GetComponent<IrregularCagePanel>();
			if (panel == null)
			{
				panel = panelGo.AddComponent<IrregularCagePanel>();
			}
			panel.InitComponent(conf);
			// The hits left, counted down on the panel's counter.
			panel.ShowUICounter();
			createdPanels.Add(panel);
		}
	}
}
