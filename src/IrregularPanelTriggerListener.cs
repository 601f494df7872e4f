/*
 * Passes trigger hits on a cover graphic to a static event that every cage panel hears, and picks
 * the four corner sprites of the cover from its neighbour flags.
 */
using UnityEngine;
using System;

[RequireComponent( typeof( Collider ) )]
public class IrregularPanelTriggerListener : MonoBehaviour 
{
   /// <summary>
   /// Fetched in Awake; panels compare it with their own collider list.
   /// </summary>
   [HideInInspector]
   public BoxCollider boxCollider;

   public SpriteRenderer topLeft;
   public SpriteRenderer topRight;
   public SpriteRenderer bottomLeft;
   public SpriteRenderer bottomRight;
   public Sprite[]       sprites;

   public enum spriteEnum
   {
      Round,
      Full,
      Top
   }

   public static event Action< IrregularPanelTriggerListener, Collider > OnIrregularPanelTriggerEnter;

   void Awake()
   {
      boxCollider = GetComponent< BoxCollider >();
   }

   void OnTriggerEnter( Collider other )
   {
      // Unity sends trigger messages to disabled components too, so this check stops a disabled
      // cover from relaying.
      if( !enabled ) return;
      if( OnIrregularPanelTriggerEnter != null )
      {
         OnIrregularPanelTriggerEnter( this, other );
      }
   }

   /// <summary>
   /// Each corner reads two of the first four flags: 0 for the left corners, 2 for the right, 1 for
   /// the top and 3 for the bottom. The diagonal flags are never read.
   /// </summary>
   public void SetGraphicConfiguration( bool[] neighBors )
   {
      CheckPosition( topLeft, !neighBors[ 0 ] && !neighBors[ 1 ], !neighBors[ 0 ] && neighBors[ 1 ], neighBors[ 0 ] && !neighBors[ 1 ], neighBors[ 0 ] && neighBors[ 1 ], 90 );
      CheckPosition( topRight, !neighBors[ 2 ] && !neighBors[ 1 ], !neighBors[ 2 ] && neighBors[ 1 ], neighBors[ 2 ] && !neighBors[ 1 ], neighBors[ 2 ] && neighBors[ 1 ], -90 );
      CheckPosition( bottomLeft, !neighBors[ 0 ] && !neighBors[ 3 ], !neighBors[ 0 ] && neighBors[ 3 ], neighBors[ 0 ] && !neighBors[ 3 ], neighBors[ 0 ] && neighBors[ 3 ], -90 );
      CheckPosition( bottomRight, !neighBors[ 2 ] && !neighBors[ 3 ], !neighBors[ 2 ] && neighBors[ 3 ], neighBors[ 2 ] && !neighBors[ 3 ], neighBors[ 2 ] && neighBors[ 3 ], 90 );
   }

   /// <summary>
   /// No neighbour gives the Round sprite, only the second flag gives sprites[2] rotated by the
   /// given degrees, only the first gives sprites[2] unrotated, and both give sprites[1]. Rotate
   /// adds to the current rotation.
   /// </summary>
   private void CheckPosition( SpriteRenderer renderer, bool rounded, bool left, bool top, bool full, int rotation )
   {
      if( rounded )
      {
         renderer.sprite = sprites[ (int)spriteEnum.Round ];
      }
      else if( left )
      {
         renderer.sprite = sprites[ 2 ];
         renderer.transform.Rotate( new Vector3( 0, 0, rotation ) );
      }
      else if( top )
      {
         renderer.sprite = sprites[ 2 ];
      }
      else if( full )
      {
         renderer.sprite = sprites[ 1 ];
      }
   }
}
