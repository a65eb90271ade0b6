/*
 * Reports 1 when the chosen PNJs are speaking: any of them with orCondition, all of them
 * otherwise. A PNJ counts if IsOnSpeech(includeOnTalk) is true or, with includeOnTalk set, if its
 * humanoid IsOnTalk.
 */
using UnityEngine;

public class OnSpeakCondition : AbstractOperated
{
    ////PUBLIC

    public PNJ[] onSpeakPnjs;
    public bool includeOnTalk;
    public bool orCondition;

    ////////////
    /// UNITY
    ///////////

    override public void Init()
    {
    }

    override public void Resume()
    {
    }

    override public void Loop()
    {
    }

    override public void LateLoop()
    {
    }

    override public void PhysicLoop()
    {
    }

    override public bool IsOnAction()
    {
        return false;
    }

    override public bool IsCinematic()
    {
        return false;
    }

    public void ForceState(int newState)
    {
    }

    override public int GetState()
    {
        if (orCondition)
        {
            // OR mode with a null or empty list gives 0.
            if (onSpeakPnjs != null)
            {
                foreach (PNJ pnj in onSpeakPnjs)
                {
                    if (pnj.IsOnSpeech(includeOnTalk) == true || (includeOnTalk == true && pnj.GetHumanoid().IsOnTalk() == true))
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }

        if (onSpeakPnjs != null)
        {
            foreach (PNJ pnj in onSpeakPnjs)
            {
                if (pnj.IsOnSpeech(includeOnTalk) == false)
                {
                    // A PNJ fails only when both tests fail; with includeOnTalk false, IsOnSpeech
                    // alone decides.
                    if ((includeOnTalk == false || pnj.GetHumanoid().IsOnTalk() == false))
                    {
                        return 0;
                    }
                }
            }
        }

        // AND mode with a null or empty list gives 1.
        return 1;
    }

    override public int GetNbState()
    {
        return 2;
    }

    override public bool IsOnAnimation()
    {
        return IsOnAction();
    }
}
