/*
 * Base for components that act on a Character. MyCharacter returns the one given to
 * InitController; otherwise it finds one on this object or a parent and caches it. InitController
 * ignores null.
 */
using UnityEngine;

public abstract class CharacterController : MonoBehaviour
{
    private Character character;

    public Character MyCharacter
    {
        get
        {
            if (character == null)
            {
                character = GetComponentInParent<Character>();
            }
            return character;
        }
    }

    public virtual void InitController(Character _character)
    {
        if (_character != null)
        {
            character = _character;
        }
    }

    public virtual void DestroyController()
    {
    }
}
