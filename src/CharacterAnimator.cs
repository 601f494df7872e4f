using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// Wraps the Animator on this GameObject and adds one if none exists, so MyAnimator is never null
/// while the object is alive.
/// </summary>
public class CharacterAnimator : MonoBehaviour
{
	public Animator MyAnimator
	{
		get
		{
			if(myAnimator == null)
			{
				myAnimator = GetComponent<Animator> ();
				if(myAnimator == null)
				{
					myAnimator = gameObject.AddComponent<Animator> ();
				}
			}
			return myAnimator;
		}
	}

	bool initiated = false;
	private Animator myAnimator;
	/// <summary>
	/// The initiated guard stops repeated init calls from subscribing OnUpdate more than once.
	/// </summary>
	public virtual void InitController(Character _root)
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
	public virtual void DestroyController()
	{
		UpdateManager.OnUpdateCharacterAnimators -= OnUpdate;
        if(this != null)
        {
            Destroy(gameObject);
        }
        initiated = false;
    }
}
