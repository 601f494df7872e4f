/*
 * On Awake, gathers the Fabric audio components on this object and its children. For each
 * component that overrides its mixer group, it swaps that group for the group of the same-named
 * channel in the master sound manager's AudioMixerManager. MasterSoundManager.Instance must
 * therefore exist before this object wakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class FabricAudioAsset : MonoBehaviour
{
	public string assetName;
	private AudioMixerManager audioMixerManager;

	private void Awake()
	{
		audioMixerManager = MasterSoundManager.Instance.audioMixerManager;
		List<Fabric.Component> audioComponents = GetAudioComponents();

		foreach (Fabric.Component component in audioComponents)
		{
			SetCorrectAudioMixerGroup(component);

		}
	}

	public List<Fabric.Component> GetAudioComponents()
	{
		List<Fabric.Component> audioComponents = new List<Fabric.Component>();

		Fabric.Component mainAudioComponent = GetComponent<Fabric.Component>();
		if( mainAudioComponent != null)
		{
			audioComponents.Add(mainAudioComponent);
		}

		// GetComponentsInChildren also returns components on this object itself, so the main
		// component can appear twice; reassigning its group twice gives the same result.
		Fabric.Component[] audioChildrenComponents = GetComponentsInChildren<Fabric.Component>();
		if( audioChildrenComponents != null && audioChildrenComponents.Length > 0)
		{
			audioComponents.AddRange(audioChildrenComponents);
		}

		return audioComponents;
	}

	private void SetCorrectAudioMixerGroup(Fabric.Component fabricComponent)
	{
		if(fabricComponent != null && fabricComponent._overrideAudioMixerGroup && fabricComponent._audioMixerGroup != null)
		{
			// The channel is found by the current group's name; when no channel or channel group
			// is found, the component keeps its original group.
			AudioMixerManager.AudioChannel channel = audioMixerManager.GetChannelByAudioMixerGroupName(fabricComponent._audioMixerGroup.name);

			if(channel != null && channel.audioMixerGroup != null)
				fabricComponent._audioMixerGroup = channel.audioMixerGroup;

		}
	}



}
