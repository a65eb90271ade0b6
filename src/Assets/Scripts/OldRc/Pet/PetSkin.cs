/*
 * Holds references to a pet skin's animator and skinned meshes for the code that spawns and
 * configures it.
 */
using UnityEngine;

public class PetSkin : MonoBehaviour {
  public Animator animator;

  public SkinnedMeshRenderer[] meshes;
}
