/*
 * Anchors one speaker's bubble stack on screen and forwards speech commands to it. A humanoid must
 * be assigned before StartSpeech, and LateLoop only positions the stack when one is assigned,
 * since both read its speech anchor. StartSpeech picks the stack's alignment from where the
 * speaker sits relative to the player on screen. OnSpeechEvent releases waiting bubbles and plays
 * the speech's sounds.
 */
using UnityEngine;

public class SpeechUI : MonoBehaviour {
    private HumanoidMove humanoid;
    private BullesUI bulles;
    private string[] soundEvents;

    public void Init() {
        gameObject.SetActive(true);
        humanoid = null;
        // The object is briefly active so the child can be found and initialised, and then it is
        // hidden again.
        bulles = GetComponentInChildren<BullesUI>();
        bulles.Init();
        gameObject.SetActive(false);
    }

    public void Assign(HumanoidMove newHumanoid) {
        humanoid = newHumanoid;
    }

    public void UnAssign() {
        bulles.ForceHide();
        humanoid = null;
    }

    public bool IsAssigned() {
        return humanoid != null;
    }

    public void StartSpeech(Speech speech, PNJ pnj, HumanoidAnimator pnjAnimator, bool waitEvent) {
        GameController gameController = GameController.GetInstance();
        CameraController cameraController = gameController.GetCameraController();
        Camera camera = cameraController.GetCamera();

        Vector3 relativeVector = camera.WorldToScreenPoint(humanoid.GetSpeechAnchor()) - camera.WorldToScreenPoint(gameController.GetPlayerController().GetHumanoid().GetSpeechAnchor());
        
        // Example: a speaker 50 pixels right of and 40 below the player gives (50, -40), so y is
        // at most -10, |x| is at most 120 and x is positive, which selects LowerLeft. A speaker
        // less than 10 pixels below the player, or more than 120 to either side, gets LowerCenter.
        if (relativeVector.y > -10 || Mathf.Abs(relativeVector.x) > 120) {
            bulles.SetAlignment(TextAnchor.LowerCenter);
        } else if (relativeVector.x > 0) {
            bulles.SetAlignment(TextAnchor.LowerLeft);
        } else {
            bulles.SetAlignment(TextAnchor.LowerRight);
        }

        bulles.Show(speech, pnj, pnjAnimator, waitEvent);
        soundEvents = speech.soundEvents;
    }

    public void StopSpeech() {
        bulles.Hide();
    }

    public void ForceHide() {
        bulles.ForceHide();
    }

    public bool IsTalking() {
        return bulles.IsTalking();
    }

    public void Loop() {
        bulles.Loop();
    }

    public void LateLoop(bool hasResolutionChanged) {
        if (humanoid != null && gameObject.activeSelf) {
            Camera camera = GameController.GetInstance().GetCameraController().GetCamera();
            Vector3 anchor = humanoid.GetSpeechAnchor();
            // An angle of at most 90 degrees puts the anchor in front of the camera; otherwise the
            // stack is moved to negative coordinates, off screen.
            if (Utils.Angle2D(camera.transform.forward, (anchor - camera.transform.position)) <= 90) {
                // The screen point is shifted horizontally by the stack's offset from its pointer.
                transform.position = camera.WorldToScreenPoint(anchor) + bulles.GetPointeOffset().x * Vector3.right;
            } else {
                transform.position = new Vector3(-Screen.height, -Screen.width, 0);
            }
        }
        bulles.LateLoop(hasResolutionChanged);
    }

    public bool IsDiplayed() {
        return bulles.IsDiplayed();
    }

    public void OnSpeechEvent() {
        bulles.OnSpeechEvent();
        // Sounds are skipped for ghosts, for a missing or empty sound list, and while the cutoff
        // UI is in transition.
        if (humanoid != null && !humanoid.IsGhost() && soundEvents != null && soundEvents.Length > 0 && !GameController.GetInstance().GetUIController().cutoffUI.IsOnTransition()) {
            foreach (string sound in soundEvents) {
                humanoid.GetAnimator().PlaySound(sound);
            }
        }
    }

    public AbstractPadInteractive[] GetAdditionnalPadInteractives() {
        return bulles.GetAdditionnalPadInteractives();
    }

    public BulleUI GetFirstBulle() {
        return bulles.bulles[0];
    }
}
