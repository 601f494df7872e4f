/*
 * Base component requiring promotion animations to implement entry and exit.
 */
using UnityEngine;

public abstract class AbstractPromotionAnimation : MonoBehaviour 
{
	public abstract void Entry();

	public abstract void Exit();
	
}
