/*
 * Draws hologram meshes that fan out from a projector to the points where other colliders touch
 * this object. Awake builds a pool of poolHologramSize child objects. Each has its own mesh, the
 * shared material and a HologramStyle, and each slot starts free, marked -1 in a parallel list of
 * instance IDs. OnCollisionStay finds or claims a slot for the touching transform and rewrites
 * that slot's vertices from the contact points. OnCollisionExit frees the slot, or destroys it if
 * its index is above poolHologramSize. The two lists must stay index-aligned, because every lookup
 * uses one list's index into the other.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Maps
{
    public class HologramCollisionPoints : MonoBehaviour
    {
        #region Properties

        [Header("References")]

		[Space(5)]
		public Transform projector;

        public Material holoMaterial;

        public Mesh mesh;

        [Header("Settings")]

        [Space(5)]
        public string layerName;

        /// <summary>
        /// With the default of 16, a generated mesh gets 17 vertices and 15 triangle indices, which
        /// is five fan triangles.
        /// </summary>
        public int contacts = 16;

        public int poolHologramSize = 3;

        private List<HologramStyle> holoArray;

        /// <summary>
        /// Instance IDs of the colliding transforms, one per slot in holoArray; -1 marks a free
        /// slot.
        /// </summary>
        private List<int> holoHashCode;

        #endregion

        #region Init

        private void Reset()
        {

        }

        private void Awake()
        {
            holoArray = new List<HologramStyle>(poolHologramSize);
            holoHashCode = new List<int>(poolHologramSize);

            for (int i = 0; i < poolHologramSize; i++)
            {
                holoArray.Add(CreateHolographic(i));
                holoHashCode.Add(-1);
            }
        }

        private void OnDestroy()
        {
            
        }

        #endregion

        #region Collider collisions

        private void OnCollisionStay(Collision collision)
        {
            int index = holoHashCode.IndexOf(collision.transform.GetInstanceID());

            if (index == -1)
            {
                index = AddHashCode(collision.transform.GetInstanceID());
            }

            ModifyCustomMesh(holoArray[index], collision.contacts);
        }

        private void OnCollisionExit(Collision collision)
        {
            int index = holoHashCode.IndexOf(collision.transform.GetInstanceID());

            // Only slots whose index is above the pool size are destroyed and removed; every other
            // slot is kept, cleared to -1 and hidden.
            if (index > poolHologramSize)
            {
                holoHashCode.RemoveAt(index);
                Destroy(holoArray[index].gameObject);
                holoArray.RemoveAt(index);

                return;
            }

            if (index != -1)
            {
                holoHashCode[index] = -1;

                holoArray[index].DisableHolo();
            }
        }

        #endregion

        #region Methods

        private HologramStyle CreateHolographic(int index)
        {
            GameObject newECG = new GameObject(string.Format("Holo {0} - {1}", name, index));
            newECG.layer = LayerMask.NameToLayer(layerName);
            newECG.transform.position = projector.position;
            newECG.transform.SetParent(projector);

            MeshFilter meshFilter = (MeshFilter)newECG.AddComponent(typeof(MeshFilter));

            if (mesh != null)
            {
                // Instantiating gives each hologram its own copy, so rewriting vertices on one
                // does not change the source mesh or the other holograms.
                meshFilter.mesh = Instantiate(mesh);
            }
            else
            {
                meshFilter.mesh = CreateCustomMesh();
            }

            MeshRenderer meshRenderer = newECG.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            meshRenderer.sortingOrder = 10;
            meshRenderer.material = holoMaterial;

            // HologramStyle is added last because its Awake runs as soon as it is added, reads the
            // MeshRenderer and MeshFilter added above, and hides the hologram.
            return newECG.AddComponent(typeof(HologramStyle)) as HologramStyle;
        }

        public Mesh CreateCustomMesh()
        {
            Mesh newMesh = new Mesh();
            newMesh.name = "Holo";

            Vector3[] vertices = new Vector3[contacts + 1];
            // Every vertex starts at the projector, so the mesh is collapsed until contacts
            // reshape it.
            vertices[0] = projector.position;

            for (int i = 1; i < vertices.Length; i++)
            {
                vertices[i] = projector.position;
            }

            newMesh.vertices = vertices;

            Vector2[] uvArray = new Vector2[newMesh.vertices.Length];
            for (int i = 0; i < uvArray.Length; i++)
            {
                uvArray[i] = new Vector2(newMesh.vertices[i].x, newMesh.vertices[i].z);
            }
            newMesh.uv = uvArray;

            int[] triangles = new int[contacts - 1];
            triangles[0] = 0;
            triangles[1] = 1;
            triangles[2] = 2;

            // Builds a fan around vertex 0: 0-1-2, then 0-2-3, 0-3-4 and so on; each triangle's
            // middle index is one past the previous one's middle.
            for (int i = 3; i < triangles.Length; i += 3)
            {
                triangles[i] = 0;
                triangles[i + 1] = triangles[i - 2] + 1;
                triangles[i + 2] = triangles[i + 1] + 1;
            }

            newMesh.triangles = triangles;
            newMesh.RecalculateNormals();

            return newMesh;
        }

        private int AddHashCode(int id)
        {
            int i;

            // Reuses the first free slot; if none is free, the loop ends with i equal to Count, so
            // the new hologram is appended at that index.
            for (i = 0; i < holoArray.Count; i++)
            {
                if (holoHashCode[i] == -1)
                {
                    holoHashCode[i] = id;
                    holoArray[i].EnableHolo();
                    return i;
                }         
            }

            holoArray.Add(CreateHolographic(i));
            holoHashCode.Add(id);
            holoArray[i].EnableHolo();

            return i;
        }

        public void ModifyCustomMesh(HologramStyle holo, ContactPoint[] contactPoints)
        {
            Vector3[] tempVertices = new Vector3[holo.mesh.vertices.Length];
            int index = 0;

            tempVertices[0] = projector.position - projector.position;

            // Vertices are offsets from the projector position. Vertex 1 takes the first contact,
            // and each later odd vertex and the even vertex just before it share the next contact.
            // Example with 17 vertices and 2 contacts: v1 = c0, v2 = v3 = c1, and all the rest sit
            // at the origin.
            for (int i = 1; i < tempVertices.Length - 1; i += 2)
            {
                if (index < contactPoints.Length)
                {
                    tempVertices[i] = contactPoints[index].point - projector.position;

                    if (i - 1 > 0)
                    {
                        tempVertices[i - 1] = contactPoints[index].point - projector.position;
                    }
                }
                else
                {
                    tempVertices[i] = projector.position - projector.position;
                    tempVertices[i - 1] = projector.position - projector.position;
                }

                index++;
            }

            // The whole array is assigned back, because the mesh only takes new vertices through
            // this setter.
            holo.mesh.vertices = tempVertices;
        }

       #endregion

    }
}
