// Stand-in for the Rewired input plugin: the InputManager that a scene holds.
using UnityEngine;

namespace Rewired
{
	public class InputManager : MonoBehaviour
	{
	}
}
