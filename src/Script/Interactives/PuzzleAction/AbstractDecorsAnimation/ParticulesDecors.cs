/*
 * Replays a particle effect, with its optional sound, every restartTime seconds. Init hides the
 * object with a zero timer, so the first Loop shows it, and later expiries clear and restart the
 * particles.
 */
using UnityEngine;

public class ParticulesDecors : AbstractDecorsAnimation
{
	public float restartTime;

	private float timeLeft;

	private ParticleSystem particles;

	private EventLoopSound sound;

	public override void Init()
	{
		timeLeft = 0f;

		particles = GetComponent<ParticleSystem>();

		sound = GetComponent<EventLoopSound>();

		particles.gameObject.SetActive(false);
	}

	public override void Loop()
	{
		timeLeft -= Time.deltaTime;

		if (timeLeft <= 0f)
		{
			timeLeft = restartTime;

			if (gameObject.activeSelf)
			{
				particles.Clear();

				particles.Stop();

				particles.Play();
			}
			else
			{
				gameObject.SetActive(true);
			}

			if (sound != null)
			{
				sound.PlaySound();
			}
		}
	}

	public override void Resume()
	{
		// Shows the effect only if the timer has expired; otherwise it stays hidden until the next
		// expiry in Loop.
		if (timeLeft <= 0f)
		{
			gameObject.SetActive(true);

			timeLeft = restartTime;

			if (sound != null)
			{
				sound.PlaySound();
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
