using UnityEngine;

/// <summary>
/// Dresses the borders of a panel: each side holds alternative decorations, and Decorate shows a
/// random choice of them when the panel starts (each with decorationChance, at least one a side).
/// </summary>
public abstract class PanelDecorator : MonoBehaviour
{
	public GameObject[] upperDecorators;
	public GameObject[] downDecorators;
	public GameObject[] leftDecorators;
	public GameObject[] rightDecorators;
	[Range(0f, 1f)]
	public float decorationChance = 0.5f;

	protected virtual void Start()
	{
		Decorate();
	}

	protected abstract void Decorate();

	protected void DecorateArray(GameObject[] decorators)
	{
		if (decorators == null || decorators.Length == 0)
		{
			return;
		}

		bool anyShown = false;
		foreach (GameObject decorator in decorators)
		{
			if (decorator == null)
			{
				continue;
			}
			bool show = Random.value < decorationChance;
			decorator.SetActive(show);
			anyShown |= show;
		}

		if (!anyShown)
		{
			GameObject chosen = decorators[Random.Range(0, decorators.Length)];
			if (chosen != null)
			{
				chosen.SetActive(true);
			}
		}
	}
}
