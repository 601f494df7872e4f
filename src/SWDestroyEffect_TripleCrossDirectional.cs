using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// Fires three horizontal and three vertical sweeps centred on the owner's piece, then destroys
/// itself at once.
/// </summary>
public class SWDestroyEffect_TripleCrossDirectional : SWDestroyEffect 
{
	public GameObject directionalEffect;

	//We use this ownerTile to init the Directionals, and the points info are in this tile
	private AbstractTile auxOwnerTile;

	protected override void Awake()
	{
		base.Awake();
		destroyEffectType = "Directional";
	}

	public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
	{
		ownerTile = owner;
		auxOwnerTile = ownerTile;
		// When the owner is not the directional tile, the switched partner is used, and its points
		// carry the combined score.
		if (!(auxOwnerTile is DirectionalDestroyTile))
			auxOwnerTile = auxOwnerTile.theOtherTileSwitched;
		
		//Transform the TRIPLE in a Directional, transferring the points
		if (auxOwnerTile.theOtherTileSwitched != null)
		{
			// Points are moved, not copied, so the combo scores once.
			auxOwnerTile.numPoints += auxOwnerTile.theOtherTileSwitched.numPoints;
			auxOwnerTile.theOtherTileSwitched.numPoints = 0;
		}

		destroyColor = ownerTile.tileColor;

		transform.position = ownerTile.transform.position;

		transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

		LogicChain();
	}

	private void LogicChain()
	{
		Vector3 position = Vector3.zero;

		(auxOwnerTile as DirectionalDestroyTile).direction = Direction.Horizontal;
		for (int i = -1; i < 2; i++)
		{
			position = ownerTile.BoardPiece.transform.position;
			// Offsets i = -1, 0, 1 give the owner's row and the rows either side, one
			// vertTileDistance apart.
			position = new Vector3(
				position.x,
				position.y + i * Match3BoardRenderer.vertTileDistance,
				position.z
			);

			SpawnInitAndLaunchDirectionalEffect(position, 0.0f);
		}

		(auxOwnerTile as DirectionalDestroyTile).direction = Direction.Vertical;
		for (int i = -1; i < 2; i++)
		{
			position = ownerTile.BoardPiece.transform.position;
			position = new Vector3(
				position.x + i * Match3BoardRenderer.horizTileDistance,
				position.y,
				position.z
			);

			SpawnInitAndLaunchDirectionalEffect(position, 90.0f);
		}

		Destroy(this.gameObject);
	}

	private void SpawnInitAndLaunchDirectionalEffect(Vector3 position, float effectAngle)
	{
		GameObject effectObject = null;
		DestroyEffect effect = null;

		effectObject = Instantiate(directionalEffect) as GameObject;
		effect = effectObject.GetComponent<DestroyEffect>();

		//pass the auxOwnerTile to know the effect points, but this tile is a DirectionalTriple
		//(this method don't know the direction of the effect to launch)
		effect.InitAndLaunchEffect(auxOwnerTile, effectAngle);

		// Position is set after launch, so the launch places the effect at the owner's piece first
		// and this line moves it to the offset line.
		effectObject.transform.position = position;

	}
}
