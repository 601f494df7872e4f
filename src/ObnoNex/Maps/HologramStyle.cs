/*
 * Shows or hides a hologram by setting its material's _Color either to the colour captured in
 * Awake or to fully transparent. When material or mesh is unset, Reset fills it from the
 * MeshRenderer and MeshFilter on the same object.
 */
using UnityEngine;

namespace ObnoNex.Maps
{
    public class HologramStyle : MonoBehaviour
    {
        #region Properties

        [Header("")]
        [Space(5)]
        public Material material;

        public Mesh mesh;
        private Color color;

        #endregion

		private void Reset()
		{
            if (!material)
            {
                material = GetComponent<MeshRenderer>().material;
            }

            if (!mesh)
            {
                mesh = GetComponent<MeshFilter>().mesh;
            }
		}

        private void Awake()
        {
            // Reset is called here so the fields are also filled at runtime, and the colour is
            // read before DisableHolo clears it, so the visible colour is kept.
            Reset();
            color = material.GetColor("_Color");
            DisableHolo();
        }

		#region Methods

        public void EnableHolo()
        {
            // If called before Awake has filled material, Awake runs first to fetch it and capture
            // the colour.
            if (material == null)
            {
                Awake();
            }

			material.SetColor("_Color", color);
        }

        public void DisableHolo()
        {
            if (material == null)
            {
                Awake();
            }

			material.SetColor("_Color", Color.clear);
        }

        #endregion
    }
}
