/*
 * One rotating ring of rune slots that snaps to 60 degree steps. snapId holds the snapped step, 0
 * to 5, or -1 while the ring sits between snaps, and a snapId of 0 means this ring is solved.
 * SetAngle handles free rotation from rune drags and forced element states, while Resume and Quit
 * jump to step 0 when solved or to initialSnap. Runes are counter-rotated by the same angle so
 * they stay upright, and the circleOver animator highlights the ring while it is hovered.
 */
using UnityEngine;

public class SurvivorCircleUI : MonoBehaviour
{
    public SurvivorCircleRuneUI[] runes;
    public float snapAngle;
    public Animator circleOver;
    [Range(0, 5)]
    public int initialSnap;
    public float turnSpeedRate;

    private int snapId;
    private bool isOver;
    private AbstractPuzzle saveSwitch;

    public void Init(AbstractPuzzle newSaveSwitch)
    {
        this.saveSwitch = newSaveSwitch;
        foreach(SurvivorCircleRuneUI rune in this.runes)
        {
            rune.Init(this);
        }

        if(this.circleOver == null)
        {
            // A ring with no hover animator can't be dragged (see CanDrag), so it is forced to
            // start at step 0, already solved.
            this.initialSnap = 0;
        }
    }

    public void Resume(bool solved)
    {
        int snap;
        if (solved)
        {
            snap = 0;
        }
        else
        {
            snap = this.initialSnap;
        }

        // A solved pad always opens at step 0. Otherwise the ring returns to initialSnap; for
        // example, 2 gives 120 degrees with the runes at -120.
        this.transform.localEulerAngles = new Vector3(0, 0, snap * 60);
        snapId = snap;

        foreach (SurvivorCircleRuneUI rune in this.runes)
        {
            rune.Resume(solved);
            rune.transform.localEulerAngles = new Vector3(0, 0, -snap * 60);
        }
        
        if(this.circleOver != null)
        {
            this.circleOver.gameObject.SetActive(false);
        }
        this.isOver = false;
    }

    public void Loop()
    {
        //loop through all runes to find if any has a cursor over it
        bool isOver = false;

        foreach (SurvivorCircleRuneUI rune in runes)
        {
            rune.Loop();
            isOver |= rune.IsOver();
        }
        // Once the puzzle reaches state 2, the hover highlight is suppressed.
        if(this.saveSwitch.GetState() >= 2)
        {
            isOver = false;
        }

        //make the drag UI appear or disapear accordingly
        if(this.circleOver != null)
        {
            // Hover changes are ignored during a drag, so the highlight keeps its state until the
            // drag ends.
            if (!GameController.GetInstance().GetInputsController().IsDragging())
            {
                if (isOver)
                {
                    if (!this.isOver)
                    {
                        if(this.circleOver.isActiveAndEnabled)
                        {
                            // Both triggers are reset before one is set, so a pending opposite
                            // trigger can't fire afterwards. An inactive animator is switched on
                            // instead.
                            this.circleOver.ResetTrigger("RollOver");
                            this.circleOver.ResetTrigger("RollOut");
                            this.circleOver.SetTrigger("RollOver");
                        }
                        else
                        {
                            this.circleOver.gameObject.SetActive(true);
                        }
                        this.isOver = true;
                    }
                }
                else
                {
                    if (this.isOver)
                    {
                        if(this.circleOver.isActiveAndEnabled)
                        {
                            this.circleOver.ResetTrigger("RollOver");
                            this.circleOver.ResetTrigger("RollOut");
                            this.circleOver.SetTrigger("RollOut");
                        }
                        this.isOver = false;
                    }
                }
            }
        }
    }

    public void Quit()
    {
        this.transform.localEulerAngles = new Vector3(0, 0, this.initialSnap * 60);
        snapId = this.initialSnap;
        
        foreach (SurvivorCircleRuneUI rune in this.runes)
        {
            rune.Quit();
            rune.transform.localEulerAngles = new Vector3(0, 0, -this.initialSnap * 60);

        }

        if (this.circleOver != null)
        {
            this.circleOver.gameObject.SetActive(false);
        }
        this.isOver = false;
    }

    public void SetAngle(float newAngle)
    {
        // Negative drag angles are shifted by one full turn before rounding.
        if(newAngle < 0)
        {
            newAngle += 360;
        }
        // Adding 30 before the truncating division rounds to the nearest 60 degree step. With
        // snapAngle 10, an angle of 125 gives preSnap 2 and 120, off by 5, so it snaps with snapId
        // 2. An angle of 95 also gives 120 but is off by 25, so the ring stays at 95 with snapId
        // -1.
        int preSnap = (int)((newAngle + 30) / 60);
        float newA = preSnap * 60;
        if(Mathf.Abs(newAngle - newA) > this.snapAngle)
        {
            newA = newAngle;
            this.snapId = -1;
        }
        else
        {
            if(this.snapId < 0)
            {
                // The slot sound plays only when entering a snap from a free angle, not when
                // moving between snaps.
                GameController.GetInstance().PlayGlobalSound("Play_runes_slot");
            }
            // The modulo folds a full turn back to step 0: 350 rounds to 360 with preSnap 6, so
            // snapId becomes 0.
            this.snapId = preSnap % 6;
        }
        this.transform.localEulerAngles = new Vector3(0, 0, newA);

        foreach (SurvivorCircleRuneUI rune in this.runes)
        {
            rune.transform.localEulerAngles = new Vector3(0, 0, -newA);

        }
    }

    public bool IsSnapped()
    {
        return this.snapId >= 0;
    }

    public SurvivorCircleRuneUI GetSnappedRune(int id)
    {
        if(this.snapId >= 0)
        {
            // Returns the rune id steps past the snapped step, wrapping around the rune array. The
            // result is null while the ring is between snaps.
            return this.runes[(this.snapId + id) % this.runes.Length];
        }
        return null;
    }
    
    public bool IsSolved()
    {
        return this.snapId == 0;
    }

    public void LaunchSolvedAnimation()
    {
        if (this.circleOver != null)
        {
            this.circleOver.gameObject.SetActive(false);
        }
        this.isOver = false;

        foreach (SurvivorCircleRuneUI rune in this.runes)
        {
            rune.TryLaunchSolvedAnimation();
        }
    }

    public void RefreshBrowser()
    {
    }

    public bool CanDrag()
    {
        // Only rings with a hover animator are draggable, and only before the puzzle reaches state
        // 2.
        return this.circleOver != null && this.saveSwitch.GetState() <= 1;
    }

    public bool IsOnAnimation()
    {
        foreach (SurvivorCircleRuneUI rune in this.runes)
        {
            if (rune.IsOnAnimation())
            {
                return true;
            }
        }
        return false;
    }
}
