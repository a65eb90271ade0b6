/*
 * Reports the platform's quality mode as a state, unless forceLowOnGen8 is set and the generation
 * is anything other than GEN9, in which case it reads 2.
 */
using UnityEngine;

public class QualityCondition : AbstractOperated
{
	public bool forceLowOnGen8;

	public override void Init ()
	{
	}

	public override void Resume ()
	{
	}

	public override void Loop ()
	{
	}

	public override void LateLoop ()
	{
	}

	public override void PhysicLoop ()
	{
	}

	public override bool IsOnAction ()
	{
		return false;
	}

	public override bool IsCinematic ()
	{
		return false;
	}

	public void ForceState (int newState)
	{
	}

	public override int GetState ()
	{
		AbstractPlateform l_plateform = GameController.GetInstance ().GetPlateformController ();

		// The generation check comes first, so with the flag on, the quality mode is ignored on
		// every non-GEN9 platform.
		if (this.forceLowOnGen8 && l_plateform.GetGenerationLevel () != QualityController.GenerationLevel.GEN9)
			return 2;

    return (int)l_plateform.GetQualityMode ();
	}

	public override int GetNbState ()
	{
		return 2;
	}

	public override bool IsOnAnimation ()
	{
		return this.IsOnAction ();
	}
}
