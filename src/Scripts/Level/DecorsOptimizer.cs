/*
 * Switches a decor group to pre-combined meshes at startup. Init compensates the object's scale,
 * hides each raw mesh renderer along with its post effects, and activates each combined mesh while
 * uploading its data. It then destroys the object of combineMeshFilter. MeshElement pairs a mesh
 * filter with its renderer and the PostEffectMaskMesh components found on it, with apply and
 * revert steps for both roles.
 */
using UnityEngine;


public class DecorsOptimizer : MonoBehaviour
{
    public const string SHADOW_OPTIMIZATION_FILE = "./Assets/Tmp/DevUser/ShadowOptimization.txt";

    [System.Serializable]
    public class MeshElement
    {
        public MeshFilter meshFilter;
        public Renderer meshRenderer;
        public PostEffectMaskMesh[] postEffects;

        /// <summary>
        /// newMeshRenderer must be non-null, because its PostEffectMaskMesh components are read
        /// here.
        /// </summary>
        public MeshElement(MeshFilter newMeshFilter, Renderer newMeshRenderer)
        {
            meshFilter = newMeshFilter;
            meshRenderer = newMeshRenderer;
            postEffects = meshRenderer.GetComponents<PostEffectMaskMesh>();
        }

        /// <summary>
        /// Raw meshes are hidden by disabling the renderer and its post effects; the GameObject
        /// stays active.
        /// </summary>
        public void ApplyRaw()
        {
            if (meshRenderer != null)
            {
                meshRenderer.enabled = false;
            }
            if (postEffects != null)
            {
                foreach (PostEffectMaskMesh postEffect in postEffects)
                {
                    postEffect.enabled = false;
                }
            }
        }

        public void RevertRaw()
        {
            if (meshRenderer != null)
            {
                meshRenderer.enabled = true;
            }
            if (postEffects != null)
            {
                foreach (PostEffectMaskMesh postEffect in postEffects)
                {
                    postEffect.enabled = true;
                }
            }
        }

        /// <summary>
        /// Combined meshes are shown by activating the renderer's GameObject, unlike raw meshes,
        /// which only toggle components.
        /// </summary>
        public void ApplyCombined()
        {
            if (meshRenderer != null)
            {
                meshRenderer.gameObject.SetActive(true);
            }
            if (meshFilter != null && meshFilter.mesh.isReadable)
            {
                // UploadMeshData(true) sends the mesh to the GPU and marks it no longer readable,
                // so the isReadable check skips meshes already uploaded.
                meshFilter.mesh.UploadMeshData(true);
            }
        }

        public void RevertCombined()
        {
            if (meshRenderer != null)
            {
                meshRenderer.gameObject.SetActive(false);
            }
        }
    }

    public MeshFilter combineMeshFilter;
    public Material commonCombineMaterial;
    public MeshElement[] rawMeshs;
    public MeshElement[] combinedMeshs;


    public void Init()
    {
		Vector3 scale = Utils.ComputeScale(transform);
		// Sets the local scale to the reciprocal of what Utils.ComputeScale returns; for example,
		// (2, 4, 1) gives (0.5, 0.25, 1), and a zero component would give infinity.
		transform.localScale = new Vector3(1.0f / scale.x, 1.0f / scale.y, 1.0f / scale.z);

		Apply();

        // The combined source mesh object is removed once the combined meshes are active.
        if (combineMeshFilter.gameObject != null)
        {
            Destroy(combineMeshFilter.gameObject);
        }
    }

    void Apply()
    {
        if (rawMeshs != null)
        {
            foreach (MeshElement rawMesh in rawMeshs)
            {
                rawMesh.ApplyRaw();
            }
        }

        if (combinedMeshs != null)
        {
            foreach (MeshElement combinedMesh in combinedMeshs)
            {
                combinedMesh.ApplyCombined();
            }
        }
    }
} 
