using System;
using System.Collections.Generic;

/// <summary>
/// Handles all the listeners needed to add logic for special tiles
/// </summary>
public class NearListenerHelper 
{
  /// <summary>
  /// The neighbour listener
  /// </summary>
  private NeighbourMatchesListener matchesListener;

  /// <summary>
  /// The tile which really owns the special event
  /// </summary>
  private AbstractTile owner;

  /// <summary>
  /// Tiles affected by the special event
  /// </summary>
  private List<AbstractTile> tilesAffected = new List<AbstractTile>();

  /// <summary>
  /// Number of matches needed to close the listener to matches.
  /// </summary>
  private int numMatches = 1;

  /// <summary>
  /// Number of matches that are already done.
  /// </summary>
  private int currentMatches;

  /// <summary>
  /// Number of matches that are done on the entire match. Opossed to currentMatches,
  /// it will no be reseted, having the real number of matches done on entire match.
  /// </summary>
  private int globalMatches;

  /// <summary>
  /// If true, non-matched tiles also trigger OnNearMatchReceived/OnNearMatchesCompleted events (directly or not).
  /// </summary>
  private bool manageSingleDestroy;

  /// <summary>
  /// Sense of last match.
  /// </summary>
  protected UnityEngine.Vector2 matchSense;

  /// <summary>
  /// Called when receiving a match and is not the last one needed.
  /// </summary>
  public Action<AbstractTile> OnNearMatchReceived;

  /// <summary>
  /// Called when matches are completed.
  /// </summary>
  public Action OnNearMatchesCompleted;

  /// <summary>
  /// Called when a tile is affected, before any match events it triggers.
  /// </summary>
  public Action<AbstractTile> OnNearTileDestroyed;

  public UnityEngine.Vector2 MatchSense{ get { return matchSense; } }

  public NearListenerHelper(AbstractTile _owner, int _numMatches = 1, bool _manageSingleDestroy = false)
  {
    owner = _owner;
    numMatches = _numMatches;
    manageSingleDestroy = _manageSingleDestroy;

    // Reuses a listener already on the owner, so several helpers on one tile share it and each
    // subscribes separately.
    matchesListener = owner.gameObject.GetComponent<NeighbourMatchesListener>();

    if(matchesListener == null)
    {
      matchesListener = owner.gameObject.AddComponent<NeighbourMatchesListener>();
    }

    matchesListener.OnNeighborTileDestroy += Listener_OnNeighborTileDestroy;
  }

  /// <summary>
  /// Unsubscribes only when this helper is finalized.
  /// </summary>
  ~NearListenerHelper()
  {
    if(matchesListener != null)
      matchesListener.OnNeighborTileDestroy -= Listener_OnNeighborTileDestroy;
  }


  void Listener_OnNeighborTileDestroy(NeighbourMatchesListener listener, Match3BoardPiece piece, AbstractTile tile)
  {
    // Each tile is handled at most once per helper, so a second destroy report for the same tile
    // fires no events and counts nothing. A null tile is ignored.
    if(tile != null && !tilesAffected.Contains(tile))
    {
      //Send received tile
      if(OnNearTileDestroyed != null)
        OnNearTileDestroyed(tile);

      // A destroyed neighbour counts only if it was matched with at least 3 tiles, unless every
      // destruction is to be counted.
      if(manageSingleDestroy || (tile.IsMatched && tile.matchedWithTiles.Count >= 3))
        IncrementMatches(tile);
      tilesAffected.Add(tile);
    }
  }

  void IncrementMatches(AbstractTile tile)
  {
    currentMatches++;
    globalMatches++;
    // Points from the destroyed tile towards the owner, e.g. owner at (2,3) and tile at (1,3) give
    // (1,0).
    matchSense = owner.BoardPiece.BoardPosition.ToVector2() - tile.BoardPiece.BoardPosition.ToVector2();
    //Send last match 
    if(OnNearMatchReceived != null)
      OnNearMatchReceived(tile);
    //Send if all needed tiles are destroyed
    if(currentMatches >= numMatches)
    {
      // Reset before raising the event, so handlers see a fresh count and the next cycle starts at
      // zero. globalMatches keeps the total.
      currentMatches = 0;
      if(OnNearMatchesCompleted != null)
        OnNearMatchesCompleted();
    }
  }

}
