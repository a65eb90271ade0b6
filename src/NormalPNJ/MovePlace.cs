/*
 * Stores one public Vector3 position and defines no behaviour of its own.
 */
using UnityEngine;

public class MovePlace : MonoBehaviour
{
    public Vector3 newPosition;
}
