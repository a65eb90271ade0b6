/*
 * Plays a particle system only while every condition in andConditions is valid, checking once per
 * Loop. Resume stops and clears the particles and resets the tracked state, and Init just calls
 * Resume.
 */
using UnityEngine;

public class ParticlesOperated : AbstractOperated
{
	public ParticleSystem particles;

	public AbstractInteractiveState.OperatedOperation[] andConditions;

	private bool started;

	public override void Init ()
	{
		this.Resume ();
	}

	public override void Resume ()
	{
		this.particles.Stop ();
		this.particles.Clear ();
		this.started = false;
	}

	public override void Loop ()
	{
		// Starts true, so an empty condition array counts as satisfied and the particles play.
		bool c_start = true;
		foreach (AbstractInteractiveState.OperatedOperation c_condition in this.andConditions) {
			if (!c_condition.IsValid ()) {
				c_start = false;
				break;
			}
		}
		// Acts only when the result changes, so Play and sound 0 fire once per switch to satisfied
		// rather than every frame.
		if (this.started != c_start) {
			this.started = c_start;
			if (this.started) {
				this.particles.Play ();
				this.PlaySound (0);
			} else {
				this.particles.Stop ();
			}
		}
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
		return this.started ? 1 : 0;
	}

	public override int GetNbState ()
	{
		return 2;
	}

	public override bool IsOnAnimation ()
	{
		return false;
	}
}
