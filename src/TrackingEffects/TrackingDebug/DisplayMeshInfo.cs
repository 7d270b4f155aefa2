using UnityEngine;

namespace TrackingEffects.TrackingDebug
{
    /// <summary>
    /// Script to show meshinfo in the inspector
    /// </summary>
    public class DisplayMeshInfo : MonoBehaviour
    {
        /// <summary>
        /// These flags only control which lists are expanded in the inspector.
        /// </summary>
        public bool expandVertices, expandNormals, expandUv, expandTriangles;

        // these arrays will be filled in the inspector with the data from the mesh filter's shared mesh
        [System.NonSerialized]
        public Vector3[] vertices = new Vector3[0];

        /// <summary>
        /// These arrays are not serialized, so they stay empty until GetMeshInfo runs.
        /// </summary>
        [System.NonSerialized]
        public Vector3[] normals = new Vector3[0];

        [System.NonSerialized]
        public Vector2[] uv = new Vector2[0];

        [System.NonSerialized]
        public int[] triangles = new int[0];

        /// <summary>
        /// Meshfilter cache
        /// </summary>
        private MeshFilter _meshFilter;

        /// <summary>
        /// Gets the meshfilter of this object
        /// </summary>
        MeshFilter meshFilter
        {
            get
            {
                // we already fetched the mesh filter
                if (_meshFilter != null)
                {
                    // A missing MeshFilter is looked up again on every access.
                    return _meshFilter;
                }

                // cache it
                return _meshFilter = GetComponent<MeshFilter>();
            }
        }
        
        /// <summary>
        /// Get the mesh info and put it in our member variables
        /// </summary>
        public void GetMeshInfo()
        {
            // have to have a mesh filter and a mesh assigned to it
            if (meshFilter != null && meshFilter.sharedMesh != null)
            {
                // set the variables
                vertices = meshFilter.sharedMesh.vertices;
                // Each mesh property returns a new copy of its array; a mesh without normals or uv
                // gives empty arrays.
                normals = meshFilter.sharedMesh.normals;
                uv = meshFilter.sharedMesh.uv;
                triangles = meshFilter.sharedMesh.triangles;
            }
            // no mesh filter or mesh, set everything to empty
            else
            {
                // Empty arrays are used instead of null so that readers never need to check for
                // null.
                vertices = new Vector3[0];
                normals = new Vector3[0];
                uv = new Vector2[0];
                triangles = new int[0];
            }
        }
    }
}
