// Stand-in for the colour-lookup camera filter (David_LookupFilter): holds the filter values the map camera blends.
using UnityEngine;

public class David_LookupFilter : MonoBehaviour
{
	public float amount = 1f;
	public float Bloom_intensity;
	public float Bloom_threshold;
	public float DepthFog;
	public Color fogColor = Color.white;
}
