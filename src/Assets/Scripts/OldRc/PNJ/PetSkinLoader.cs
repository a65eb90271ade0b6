/*
 * Returns the pet skin for a pet type from the pets array.
 */
using UnityEngine;

public class PetSkinLoader : MonoBehaviour
{
	public PetSkin[] pets;

	public PetSkin GetPetSkin (PetType petId)
	{
		// Clamping maps out-of-range type values to the first or last skin.
		return this.pets [Mathf.Clamp ((int)petId, 0, this.pets.Length - 1)];
	}
}
