/*
 * Builds the visual for one conveyor belt cell from its owning ConveyorBeltBehavior. A straight
 * segment is used when the belt keeps its direction and a corner when it turns, rotated or
 * mirrored to fit the pair of directions. Sprites are fetched from the atlas by name in
 * InitComponent, so that method has to run before UpdateRenderer. Each UpdateRenderer call
 * replaces the previous model, and teleporter cells also get a mask at each end of the jump.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class ConveyorBeltBoardPieceRenderer : PieceRenderer
{
	
	public GameObject normalPrefab;
	public GameObject cornerPrefab;
    public GameObject teleporterMaskPrefab;
    public string normalSpriteName;
    public string cornerSpriteName;

    /// <summary>
    /// Reassigned on every UpdateRenderer call.
    /// </summary>
    private ConveyorBeltBehavior owner;
	/// <summary>
	/// The one model currently shown; CreateModel destroys it before making the next one.
	/// </summary>
	private GameObject model;

    private Sprite normalSprite, cornerSprite;

    public override void InitComponent()
    {
        normalSprite = DordaTo.Instance.atlasLoader.GetGameSpriteFromAtlas(normalSpriteName);
        cornerSprite = DordaTo.Instance.atlasLoader.GetGameSpriteFromAtlas(cornerSpriteName);
    }

    public void UpdateRenderer(ConveyorBeltBehavior parent)
	{
		owner = parent;

		// Chooses straight when the direction is unchanged, when there is no previous direction,
		// or when the previous cell is a teleporter. Because of the order of the || tests, Prev is
		// only read when PrevSense is neither equal to Sense nor None.
		if (owner.Sense.Equals(owner.PrevSense) || owner.PrevSense.Equals(global::ConveyorBeltController.ConveyorBeltSense.None) || owner.Prev.IsTeleporter)
		{
			// Normal prefab
			model = CreateModel(normalPrefab);
            model.GetComponent<SpriteRenderer>().sprite = normalSprite;

            // Straight rotations around z are Top 0, Left 90, Bottom 180 and Right -90. A Sense
            // matching none of these leaves the new model's rotation as it was.
            if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Top))
				model.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
			else if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Bottom))
				model.transform.localRotation = Quaternion.Euler(new Vector3(0,0,180));
			else if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Left))
				model.transform.localRotation = Quaternion.Euler(new Vector3(0,0,90));
			else if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Right))
				model.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-90));
		}
		else
		{
			// Corner prefab
			model = CreateModel(cornerPrefab);
            model.GetComponent<SpriteRenderer>().sprite = cornerSprite;

            // Each corner is keyed by the new direction and the direction it came from. Cases with
            // 180 on y mirror the prefab, so one corner sprite serves both turning directions. A
            // pair not listed here, such as Top after Bottom, leaves the rotation unset.
            if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Bottom) && owner.PrevSense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Left)) // bottom_left
				model.transform.localRotation = Quaternion.Euler(new Vector3(0,180,-90));
			else if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Right) && owner.PrevSense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Bottom)) // right_bottom
				model.transform.localRotation = Quaternion.Euler(new Vector3(0,180,180));
			else if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Top) && owner.PrevSense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Right)) // top_right
				model.transform.localRotation = Quaternion.Euler(new Vector3(0,180,90));
			else if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Left) && owner.PrevSense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Top)) // left_top
				model.transform.localRotation = Quaternion.Euler(new Vector3(0,180,-0));
			else if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Right) && owner.PrevSense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Top)) // right_top
				model.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-0));
			else if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Bottom) && owner.PrevSense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Right)) // bottom_right
				model.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-90));
			else if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Left) && owner.PrevSense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Bottom)) // left_bottom
				model.transform.localRotation = Quaternion.Euler(new Vector3(-180,-180,-0));
			else if (owner.Sense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Top) && owner.PrevSense.Equals(global::ConveyorBeltController.ConveyorBeltSense.Left)) // top_left
				model.transform.localRotation = Quaternion.Euler(new Vector3(0,0,90));
		}

        if(owner.IsTeleporter)
        {
            CreateTeleporterMask(owner.TeleportSourcePos);
            CreateTeleporterMask(owner.TeleportDestinPos);
        }
	}

	private GameObject CreateModel(GameObject prefab)
	{
		// Destroy takes effect at the end of the frame, so the old model is still present
		// alongside the new one until then.
		if (model != null)
			Destroy(model);
		
		// The copy is parented to this cell and then placed at its local origin with unit local
		// scale, whatever its world placement was when created.
		GameObject mdl = (GameObject)Instantiate(prefab);
		mdl.transform.SetParent(transform);
		mdl.transform.localPosition = Vector3.zero;
		mdl.transform.localScale = Vector3.one;

		return mdl;
	}

    private void CreateTeleporterMask(Vector3 position)
    {
        GameObject mask = (GameObject)Instantiate(teleporterMaskPrefab);
        mask.transform.SetParent(transform);
        // Sets the world position, offset 2 units along z from the given point. The mask is
        // parented to this cell but not stored in model, so CreateModel does not remove it.
        mask.transform.position = new Vector3(position.x, position.y, position.z - 2);
    }
}
