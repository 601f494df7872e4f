/*
 * Records which panel layer added each neighbour match listener, and answers whether a listener
 * belongs to a given layer. Entries are matched by GameObject, because panels that share a tile
 * each add their own component to the same object.
 */
using System.Collections.Generic;

public class ListenersCollection
{
   public List<ListenersAndLayers> listenersAndLayers;

   public ListenersCollection()
   {
      this.listenersAndLayers = new List<ListenersAndLayers>();
   }

   public void Add(NeighbourMatchesListener _listener, int _layer)
   {
      listenersAndLayers.Add(new ListenersAndLayers(_listener, _layer));
   }

   /// <summary>
   /// Drops only the first entry on the same GameObject; breaking right after Remove keeps the
   /// foreach from continuing over the changed list.
   /// </summary>
   public void Remove(NeighbourMatchesListener _listener)
   {
      foreach(var item in listenersAndLayers)
      {
         if(item.listener != null && _listener .gameObject == item.listener.gameObject)
         {
            listenersAndLayers.Remove(item);
            break;
         }
      }
   }

   /// <summary>
   /// True only when at least one entry shares the GameObject and none of those entries has a
   /// higher layer. Example: entries from layers 0 and 2 on one tile give false for layer 0 and
   /// true for layer 2, and no matching entry gives false.
   /// </summary>
   public bool EvaluateIsValidListener(NeighbourMatchesListener _listener, int _layer)
   {
      bool isValid = false;

      if (_listener == null || _listener.gameObject == null || listenersAndLayers == null)
         return isValid;

      foreach (var item in listenersAndLayers)
      {
         if (item == null || item.listener == null || item.listener.gameObject == null) continue;
         
         if (_listener.gameObject == item.listener.gameObject)
         {
            if (_layer >= item.layer)
            {
               isValid = true;
            }
            else
            {
               isValid = false;
               break;
            }
         }
      }

      return isValid;
   }
   
   public class ListenersAndLayers
   {
      public NeighbourMatchesListener listener;
      public int layer;
      
      public ListenersAndLayers(NeighbourMatchesListener _listener, int _layer)
      {
         this.listener = _listener;
         this.layer    = _layer;
      }
   }
}
