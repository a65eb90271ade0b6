/*
 * Draws a set of mesh renderers with a ghost material into the post-effect mask, registering with
 * the mask renderer on Start and OnEnable and removing itself on OnDisable. On its first draw
 * after GameController exists, it swaps in the controller's projector meshes.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class DecorsGhost : MonoBehaviour, AbstractPostEffectMaskMesh
{
	[System.Serializable]
	public class DecorsGhostElement
	{
		public MeshRenderer renderer;
	}

	public DecorsGhostElement[] decorsGhostElements;
	public Material ghostMaterial;

	private bool needInit;

	public void Start ()
	{
		this.needInit = true;
		PostEffectMaskRenderer.AddBloom (this);
	}

	public void OnEnable ()
	{
		PostEffectMaskRenderer.AddBloom (this);
	}

	public void OnDisable ()
	{
		PostEffectMaskRenderer.RemoveBloom (this);
	}

	#region AbstractPostEffectMaskMesh implementation

	public void DrawOnFX (CommandBuffer commandBuffer, bool isBloom)
	{
		// Element i receives projector mesh i, only for indexes present in both arrays and for
		// renderers that have a MeshFilter; the swap is done once.
		if (this.needInit && GameController.GetInstance () != null) {
			Mesh[] l_meshToAffect = GameController.GetInstance ().projectorMeshs;

			for (int i = 0; i < this.decorsGhostElements.Length; i++) {
				if (i < l_meshToAffect.Length) {
					MeshFilter l_meshFilter = this.decorsGhostElements [i].renderer.GetComponent<MeshFilter> ();

					if (l_meshFilter != null) {
						l_meshFilter.sharedMesh = l_meshToAffect [i];
					}
				}
			}
			this.needInit = false;
		}
		foreach (DecorsGhostElement i_component in this.decorsGhostElements) {
			// Each renderer is drawn with submesh 0 twice, once with shader pass 0 and once with
			// pass 1.
			commandBuffer.DrawRenderer (i_component.renderer, this.ghostMaterial, 0, 0);
			commandBuffer.DrawRenderer (i_component.renderer, this.ghostMaterial, 0, 1);
		}
	}

	public bool OnlyOneFrame ()
	{
		return false;
	}

	#endregion
}
