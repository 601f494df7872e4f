using UnityEngine;

public class LookAtTraslationDirection : MonoBehaviour {

	protected Vector3 previousPosition;
	protected Vector3 direction;

	public Vector3 worldUp;

	// Use this for initialization
	void Start () {
		previousPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		direction = transform.position - previousPosition;
		// Normalized only for direction; a still frame gives zero and keeps the current facing.
		direction.Normalize();

		if(direction != Vector3.zero)
		{
			// Faces along the last frame's movement.
			transform.LookAt(transform.position + direction, worldUp);
		}

		previousPosition = transform.position;
	}
}
