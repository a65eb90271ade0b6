/*
 * Holds the face animator, fade animator and hatching image that the face elements drive.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExilFaceUI : MonoBehaviour
{
    public Animator faceAnimator;
    public Animator fadeAnimator;
    public Image hatchingImg;
}
