using UnityEngine;

/// <summary>
/// Just delete an object at Start time
/// </summary>
public class DeleteOnStart : MonoBehaviour
{
    /// <summary>
    /// Delete the game object
    /// </summary>
    public void Start()
    {
        // Deactivate first, because Destroy only takes effect at the end of the frame.
        gameObject.SetActive(false);
        UnityEngine.Object.Destroy(gameObject);
    }
}
