/*
 * Empty MonoBehaviour with no fields or methods; its only effect is being present on a GameObject.
 */
using UnityEngine;

public class DecorsNonCombinable : MonoBehaviour
{

}
