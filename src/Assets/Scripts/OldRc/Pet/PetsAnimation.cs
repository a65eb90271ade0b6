/*
 * Moves a pet chosen by its index in pets.
 */
using UnityEngine;

public class PetsAnimation : MonoBehaviour
{

	public Pet[] pets;

	public void MovePet (int petId)
	{
		// Ids at or beyond the array length are ignored.
		if (petId < this.pets.Length)
			this.pets [petId].Move ();
	}
}
