using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// The update subscription and teardown of CharacterAnimator; the rest of the class, MyAnimator
/// among it, is in CharacterAnimator.cs.
/// </summary>
public abstract partial class CharacterAnimator
{
	bool initiated = false;
	/// <summary>
	/// The initiated guard stops repeated init calls from subscribing OnUpdate more than once.
	/// </summary>
	void InitUpdateController(Character _root)
	{
		if (!initiated) 
		{
			UpdateManager.OnUpdateCharacterAnimators += OnUpdate;
            initiated = true;
        }
	}

	void OnUpdate() {
	}

	void OnDestroy() 
	{
		DestroyController ();
	}

	/// <summary>
	/// Unsubscribes, then destroys its own GameObject. The null check covers calls made after Unity
	/// has already destroyed this component.
	/// </summary>
	public override void DestroyController()
	{
		UpdateManager.OnUpdateCharacterAnimators -= OnUpdate;
        if(this != null)
        {
            Destroy(gameObject);
        }
        initiated = false;
    }
}
