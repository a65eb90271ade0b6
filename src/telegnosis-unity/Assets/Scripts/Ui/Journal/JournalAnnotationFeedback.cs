using UnityEngine;

/// <summary>
/// Retour visuel sur la clé du journal dont l'annotation vient d'être écrite
/// </summary>
public class JournalAnnotationFeedback : MonoBehaviour
{
    private const string LAUNCH = "Launch";

    private Animator animator;
    private JournalKeyUI key;
    private bool onAnimation;

    public void Init()
    {
        animator = GetComponent<Animator>();
        key = null;
        onAnimation = false;
        gameObject.SetActive(false);
    }

    public void Resume()
    {
        onAnimation = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Retient la clé dont on ouvre l'annotation
    /// </summary>
    public void SetKey(JournalKeyUI newKey)
    {
        key = newKey;
    }

    public void Launch()
    {
        // SetKey must have been called since Init, which clears the key; otherwise key is null
        // here and this line throws.
        transform.position = key.transform.position;
        gameObject.SetActive(true);
        // The object is activated first, because an Animator on an inactive object does not play
        // the trigger.
        animator.SetTrigger(LAUNCH);
        onAnimation = true;
    }

    public bool IsOnAnimation()
    {
        return onAnimation;
    }

    /// <summary>
    /// Appelé par l'animation à sa fin
    /// </summary>
    public void EndAnimation()
    {
        onAnimation = false;
        gameObject.SetActive(false);
    }
}
