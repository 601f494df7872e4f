/*
 * Moves cube along a quadratic Bezier curve that starts at p0's position captured on enable, bends
 * toward p1 and ends at p2, advancing a 0-to-1 parameter by deltaTime times speed each frame. Once
 * the parameter passes 1 the cube stays on p2. OrtographicToScreen maps a point seen by the
 * orthographic camera into the perspective camera's world through their shared screen coordinates.
 */
using UnityEngine;

namespace ObnoNex.Utils
{
    public class TestScreenFish : MonoBehaviour
    {
        [Header("References")]
        [Space(5)]
        public Camera ortographicCamera;
        public Camera perspectiveCamera;
        public Transform origin;
        public Transform destination;
        public Transform cube;
        public bool start;
        public float zDistance;
        public float speed;
        public Transform p0, p1, p2;

        private float distance;
        private Vector3 fakeDistance;
        private Vector3 targetPosition;
        private Vector3 initialPosition;
        private bool move;
        private float finalHeight;
        
        
        private float timer;
        public float maxDistance = 7;
        private void OnEnable()
        {
            
            initialPosition = p0.transform.position;
        }

        public Vector3 OrtographicToScreen(Vector3 position)
        {
            // WorldToScreenPoint puts the point's depth from the orthographic camera into z, and
            // ScreenToWorldPoint uses that z as the distance in front of the perspective camera.
            return perspectiveCamera.ScreenToWorldPoint(ortographicCamera.WorldToScreenPoint(position));
        }

        private void Update()
        {
            if(timer <= 1)
            {
                // With speed 0.5 the curve takes about 2 seconds; the last step can overshoot,
                // e.g. 0.98 plus 0.05 evaluates the curve once at 1.03 before the else branch
                // snaps to p2.
                timer += Time.deltaTime * speed;
                cube.transform.position = Bezier(initialPosition, p1.position, p2.position, timer);
            }
            else
            {
                cube.transform.position = p2.position; 
            }
            
        }

        Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float time)
        {
            // Weights are (1-t)^2, 2(1-t)t and t^2; at t = 0.5 they are 0.25, 0.5 and 0.25, so the
            // midpoint is pulled halfway toward p1.
            return Mathf.Pow(1f - time, 2) * p0 + 2 * (1 - time) * time * p1 + Mathf.Pow(time, 2) * p2;
        }

    }
}
