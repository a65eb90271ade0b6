using UnityEngine;

/// <summary>
/// Ligne de touches du clavier d'annotation (une case vide là où la disposition n'a pas de touche)
/// </summary>
public class JournalAnnotationKeyLineUI : MonoBehaviour
{
	public JournalAnnotationKeyUI[] keys;
}
