using UnityEngine;

/**
 * Détection des contours : chaque lieu, le journal et l'inventaire donnent leur propre material de contour
 */
public class EdgeDetect : BaseEffect {

	public Material edgeDetectMaterial;


	// ---------------------------------------------------------
	// Fonctions 

	public void SetEdgeDetectMaterial (Material newEdgeDetectMaterial) {
		edgeDetectMaterial = newEdgeDetectMaterial;
		Init(edgeDetectMaterial);
	}
}
