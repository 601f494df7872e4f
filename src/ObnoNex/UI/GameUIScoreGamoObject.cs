/*
 * Sets the active state of every object in ScoreGO at once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ObnoNex.UI{
	public class GameUIScoreGamoObject : MonoBehaviour 
	{

		public List<GameObject>ScoreGO;
			
		public void SetScoreGOVisible( bool visible )
		{
			
			// A null or empty list leaves everything unchanged instead of throwing.
			if( ScoreGO != null && ScoreGO.Count > 0 )
			{
				foreach( GameObject go in ScoreGO )
				{
					go.gameObject.gameObject.SetActive( visible );
				}
			}
		}
	}
}
