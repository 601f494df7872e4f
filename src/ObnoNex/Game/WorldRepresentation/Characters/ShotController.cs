using UnityEngine;

/// <summary>
/// A shot thrown at a character that ends itself: when it lands (Destroy) it shows its impact and
/// goes away after destroyDelay seconds (its trail can fade).
/// </summary>
public class ShotController : MonoBehaviour
{
	public GameObject impactPrefab;
	public float impactLifeTime = 2f;
	public float destroyDelay = 0.5f;
	/// <summary>
	/// Hidden on impact (the shot's body); the rest stays until the object goes.
	/// </summary>
	public GameObject body;

	private bool destroying;

	public void Destroy()
	{
		if (destroying)
		{
			return;
		}
		destroying = true;
		if (body != null)
		{
			body.SetActive(false);
		}
		if (impactPrefab != null)
		{
			GameObject impact = Instantiate(impactPrefab, transform.position, transform.rotation);
			Destroy(impact, impactLifeTime);
		}
		Destroy(gameObject, destroyDelay);
	}
}
