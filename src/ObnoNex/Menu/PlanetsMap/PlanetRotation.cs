/*
 * Spins the object about the chosen local axes each frame by adding speed times deltaTime, in
 * degrees per second, to its current Euler angles.
 */
using UnityEngine;

namespace ObnoNex.Menu.PlanetsMap
{
    public class PlanetRotation : MonoBehaviour
    {
        [Space(5)]
        [Header("Planet Setting")]

        public bool xAsis;
        public float rotationSpeedX;

        public bool yAsis;
        public float rotationSpeedY;

        public bool zAsis;
        public float rotationSpeedZ;

        private Vector3 targetRotation;

        void Update()
        {

            // Any disabled axis is forced to 0 instead of kept. For example, speed 30 at a
            // deltaTime of 0.02 adds 0.6 degrees per frame.
            targetRotation = new Vector3(xAsis?GetX():0, yAsis?GetY():0, zAsis?GetZ():0);

            transform.localRotation =  Quaternion.Euler( targetRotation);
        }

        float GetX()
        {
            return transform.localRotation.eulerAngles.x + ((Time.deltaTime) * (rotationSpeedX));
        }

        float GetY()
        {
            return transform.localRotation.eulerAngles.y + (Time.deltaTime * rotationSpeedY);
        }

        float GetZ()
        {
            return transform.localRotation.eulerAngles.z + ((Time.deltaTime) * (rotationSpeedZ));
        }
    }
}
