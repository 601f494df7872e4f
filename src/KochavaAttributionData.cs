/*
 * Serializable pair of strings naming an attribution network and campaign.
 */
using System;

[Serializable]
public class KochavaAttributionData
{
	public string network;
	public string campaign;
}
