/*
 * Estimates frames per second when Update is run as a coroutine. Each frame adds timeScale divided
 * by deltaTime, and once updateInterval seconds have passed it stores the average in current and
 * starts a new window.
 */
using System.Collections;
using UnityEngine;

public class FPSCounter
{
	public float current;

	private float accum;

	private int frames = 1;

	private float timeleft;

	private float delta;

	public float updateInterval = 0.5f;

	public FPSCounter()
	{
		this.timeleft = this.updateInterval;
	}

	public IEnumerator Update()
	{
		yield return null;
		while (true)
		{
			this.delta = Time.deltaTime;
			this.timeleft -= this.delta;
			this.accum += Time.timeScale / this.delta;
			this.frames++;
			if (this.timeleft <= 0f)
			{
				// For example, 30 frames at a deltaTime of 1/60 and a timeScale of 1 sum to 1800,
				// which divided by 30 gives 60.
				this.current = this.accum / this.frames;
				this.timeleft = this.updateInterval;
				this.accum = 0f;
				this.frames = 0;
			}
			yield return null;
		}
	}
}
