/*
 * Plain float-field holders that let Unity vectors pass through serialization and be rebuilt
 * afterwards. Each type has an empty constructor, a per-component constructor and one that copies
 * the components from a vector.
 */
using UnityEngine;
using DG.Tweening;
using ElmeNex;

namespace ObnoNex.Utils
{
	public class Vector3SerializeData
    {
        public float x;
        public float y;
        public float z;

        public Vector3SerializeData()
        {
        }

        public Vector3SerializeData(float _x, float _y, float _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        public Vector3SerializeData(Vector3 _vector) : this(_vector.x, _vector.y, _vector.z)
        {
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }
    }

    public class Vector2SerializeData
    {
        public float x;
        public float y;

        public Vector2SerializeData()
        {
        }

        public Vector2SerializeData(float _x, float _y)
        {
            x = _x;
            y = _y;
        }

        public Vector2SerializeData(Vector2 _vector) : this(_vector.x, _vector.y)
        {
        }

        /// <summary>
        /// The Vector2 built here is widened implicitly to a Vector3 with z set to 0, so (3, 4)
        /// comes back as (3, 4, 0).
        /// </summary>
        public Vector3 ToVector2()
        {
            return new Vector2(x, y);
        }
    }
}
