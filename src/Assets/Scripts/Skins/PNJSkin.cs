/*
 * Holds a PNJ model's renderers and per-variation data. InitVariation activates one variation's
 * meshes and can destroy the rest. For ghosts it swaps every material to the empty ghost material
 * and collects the renderers in ghostMats, which the ghost's bloom drawing reads. For normal and
 * journal use it applies alternative materials, post-process materials and combined meshes.
 * Init4Journal must run before Reset4Journal, which uses the cached animator.
 */
using UnityEngine;

public class PNJSkin : MonoBehaviour
{
    [System.Serializable]
    public class GhostMatDef
    {
        public Renderer render;
        public int materialId;
        /// <summary>
        /// When true, the ghost draws this renderer with shader pass 2 instead of passes 0 and 1.
        /// </summary>
        public bool fullBloomOnGhost;
    }

    [System.Serializable]
    public class VariationsMat
    {
        public Renderer render;
        public int materialId;
        public Material altMat;
    }

    [System.Serializable]
    public class VariationsPostProcess
    {
        public PostEffectMaskMesh postProcess;
        public Material altMat;
    }

    [System.Serializable]
    public class VariationsDef
    {
        public GhostMatDef[] meshDefs;
        public VariationsMat[] altMats;
        public VariationsPostProcess[] altPostProcesses;
    }

    [System.Serializable]
    public class PNJSkinMeshCompilator
    {
        public SkinnedMeshRenderer skinMeshRenderer;
        public Mesh[] meshes;
    }

    [System.Serializable]
    public class PNJMeshCompilator
    {
        public MeshRenderer meshRenderer;
        public MeshFilter meshFilter;
        public Mesh[] meshes;
    }

    /// <summary>
    /// Renderers shared by every variation; the variations array adds the renderers of each
    /// alternative.
    /// </summary>
    public GhostMatDef[] meshDefs;
    public VariationsDef[] variations;

    public Vector3 journalOffset;
    public Vector3 journalRotationOffset;
    public GameObject[] journalHiddenElements;
    public PNJSkinMeshCompilator[] skinMeshCompilators;
    public PNJMeshCompilator[] meshCompilators;
    /// <summary>
    /// Optional prefab used instead of this skin when the PNJ is shown as a ghost.
    /// </summary>
    public PNJSkin ghostAlternative;

    private Animator animator;

    public void Init(int variationId, bool isGhost)
    {
        InitVariation(variationId, isGhost, true);
    }

    public void Init4Journal()
    {
        // Cached for Reset4Journal. The HumanoidMove component is removed so the journal copy is
        // not driven as a character.
        animator = GetComponentInChildren<Animator>();
        Destroy(GetComponentInChildren<HumanoidMove>());
    }
    public void Reset4Journal(int variationId, HumanoidAnimator pnjAnimator)
    {
        InitVariation(variationId, false, false);
        foreach(GameObject journalHiddenElement in journalHiddenElements)
        {
            journalHiddenElement.SetActive(false);
        }
        // With the animator disabled, the journal copy keeps a static pose.
        animator.enabled = false;
        gameObject.SetActive(true);
    }
    public void Hide4Journal()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The variation index is clamped; for example, index 5 with 3 variations picks index 2.
    /// ghostMats is only rebuilt when isGhost is true. It then holds meshDefs plus the chosen
    /// variation's renderers, all using the empty ghost material.
    /// </summary>
    private void InitVariation(int variationId, bool isGhost, bool destroyUnusedMesh)
    {
        PNJSkinLoader pnjSkinLoader = GameController.GetInstance().pnjSkinLoader;
        if (isGhost)
        {
            ghostMats = new System.Collections.Generic.List<GhostMatDef>();
            foreach (GhostMatDef used in meshDefs)
            {
                SetGhostRenderer(used.render, pnjSkinLoader);
                ghostMats.Add(used);
            }
        }
        // Every variation's renderers are deactivated first, so only the chosen variation's
        // renderers end up active.
        if (variations != null && variations.Length > 0)
        {
            foreach (VariationsDef usedVariations in variations)
            {//On désactive tout les models
                foreach (GhostMatDef used in usedVariations.meshDefs)
                {
                    used.render.gameObject.SetActive(false);
                }
            }

            VariationsDef currentVariationDef = variations[Mathf.Clamp(variationId, 0, variations.Length - 1)];
            foreach (GhostMatDef used in currentVariationDef.meshDefs)
            {//On active que celui ons veut
                used.render.gameObject.SetActive(true);
                if (isGhost)
                {
                    SetGhostRenderer(used.render, pnjSkinLoader);
                    ghostMats.Add(used);
                }
            }

            if (!isGhost)
            {
                Material commonMat = GameController.GetInstance().pnjSkinLoader.pnjCombineMaterial;
                foreach (VariationsMat used in currentVariationDef.altMats)
                {
                    // Copies the renderer's material array and replaces only slot materialId with
                    // a new instance of altMat.
                    Material[] mats = new Material[used.render.materials.Length];
                    for (int i = 0; i < mats.Length; i++)
                    {
                        if(i == used.materialId)
                        {
                            mats[i] = new Material(used.altMat);
                        }
                        else
                        {
                            mats[i] = used.render.materials[i];
                        }
                    }
                    used.render.materials = mats;
                }
                foreach (VariationsPostProcess used in currentVariationDef.altPostProcesses)
                {
                    used.postProcess.postEffectMaskMaterial = used.altMat;
                }

                // Combined meshes pick the variation's mesh by the same clamped index and render
                // with the single shared combine material.
                foreach (PNJSkinMeshCompilator compilator in skinMeshCompilators)
                {
                    compilator.skinMeshRenderer.sharedMesh = compilator.meshes[Mathf.Clamp(variationId, 0, compilator.meshes.Length - 1)];
                    compilator.skinMeshRenderer.sharedMaterials = new Material[] { commonMat };
                }
                foreach (PNJMeshCompilator compilator in meshCompilators)
                {
                    compilator.meshFilter.sharedMesh = compilator.meshes[Mathf.Clamp(variationId, 0, compilator.meshes.Length - 1)];
                    compilator.meshRenderer.sharedMaterials = new Material[] { commonMat };
                }
            }

            // Destroys the inactive variation objects. A renderer listed in both a discarded and
            // the chosen variation is active again by now, so it is kept. The journal path passes
            // false so every object survives for ShowAllVariations.
            if (destroyUnusedMesh)
            {
                //On detruit tout ceux que l'on utilise pas
                foreach (VariationsDef usedVariations in variations)
                {
                    foreach (GhostMatDef used in usedVariations.meshDefs)
                    {
                        if (!used.render.gameObject.activeSelf)
                        {
                            Destroy(used.render.gameObject);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces every material slot with the loader's empty ghost material, keeping the slot count.
    /// </summary>
    private void SetGhostRenderer(Renderer rend, PNJSkinLoader pnjSkinLoader)
    {
        Material[] mats = new Material[rend.materials.Length];
        for (int i = 0; i < mats.Length; i++)
        {
            mats[i] = pnjSkinLoader.emptyGhostMaterial;
        }
        rend.materials = mats;
    }

    /// <summary>
    /// Reactivates every variation renderer that has not been destroyed.
    /// </summary>
    public void ShowAllVariations()
    {
        if(variations != null)
        {
            foreach (VariationsDef usedVariations in variations)
            {
                foreach (GhostMatDef used in usedVariations.meshDefs)
                {
                    used.render.gameObject.SetActive(true);
                }
            }
        }
    }

    private System.Collections.Generic.List<GhostMatDef> ghostMats;
    public System.Collections.Generic.List<GhostMatDef> GetGhostMats()
    {
        return ghostMats;
    }
}
