/*
 * Moves its transform to one of several anchors chosen by conditions, and the anchor's index is
 * the state. LateLoop picks the first anchor whose conditions all hold and keeps the current one
 * if none do. It snaps position and rotation when the choice changes or forceRefresh is set.
 */
using UnityEngine;

public class Anchored : AbstractOperated
{
	public	Anchor[]	anchors;
	public  bool        forceRefresh;

	private int state;

    public override void Init()
    {
        this.state = 0;
    }

    public override void Resume()
    {
        // Snaps to the stored state's anchor, so anchors must not be empty.
        this.transform.position = this.anchors[this.state].anchor.position;
        this.transform.rotation = this.anchors[this.state].anchor.rotation;
    }

    public override void Loop()
    {
    }

    public override void LateLoop()
    {
        // For example, with anchor 0 invalid and anchors 1 and 2 valid, the state becomes 1. With
        // none valid, the previous state is kept.
        int finalState = this.state;

        for (int index = 0; index < this.anchors.Length; ++index)
        {
            if (this.anchors[index].IsValid() == true)
            {
                finalState = index;
                break;
            }
        }

        if ( finalState != this.state || this.forceRefresh == true)
        {
            this.state = finalState;
            this.transform.position = this.anchors[this.state].anchor.position;
            this.transform.rotation = this.anchors[this.state].anchor.rotation;
        }
    }

    public override void PhysicLoop()
    {
    }

    public override bool IsOnAction()
    {
        return false;
    }

    public override bool IsCinematic()
    {
        return false;
    }

    public void ForceState(int newState)
    {
        this.state = newState;
        this.transform.position = this.anchors[this.state].anchor.position;
    }

    public override int GetState()
    {
        return this.state;
    }
    
    public override int GetNbState()
    {
        return this.anchors.Length;
    }

    public override bool IsOnAnimation()
    {
        return this.IsOnAction();
    }

    [System.Serializable]
	public class Anchor
	{
		public	Transform	anchor;
        public AbstractInteractiveState.OperatedOperation[]     anchorConditions;

		public bool IsValid()
		{
            // anchorConditions must not be null. An empty array makes the anchor always valid.
            foreach (AbstractInteractiveState.OperatedOperation condition in this.anchorConditions)
            {
                if (condition.IsValid() == false)
                    return false;
            }
            return true;
        }
	}
}
