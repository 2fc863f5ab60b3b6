/*
 * Development-only overlay that shows frames per second and the worst frame time over the last ten
 * unscaled frame durations. In production the object destroys itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FPS : MonoBehaviour
{
	private void Awake()
	{
		if (Game.IsProduction)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			this.textFps.text = string.Empty;
			this.textFrameTime.text = string.Empty;
		}
	}

	private void Update()
	{
		float unscaledDeltaTime = Time.unscaledDeltaTime;
		if (this.samples.Count < SampleCount)
		{
			this.samples.Enqueue(unscaledDeltaTime);
			return;
		}
		this.samples.Dequeue();
		this.samples.Enqueue(unscaledDeltaTime);
		// Example: ten samples summing to 0.2 s give 10 / 0.2 = 50 fps, and a largest sample of
		// 0.035 s shows as 35 ms. Each label is rewritten only when its integer changes.
		int fps = (int)(SampleCount / this.samples.Sum());
		if (this.lastFps != fps)
		{
			this.lastFps = fps;
			this.textFps.text = fps.ToString();
		}
		int maxFrameTimeMs = (int)(this.samples.Max() * 1000f);
		if (this.lastMaxFrameTime != maxFrameTimeMs)
		{
			this.lastMaxFrameTime = maxFrameTimeMs;
			this.textFrameTime.text = maxFrameTimeMs.ToString();
		}
	}

	private const int SampleCount = 10;

	[SerializeField]
	private TextV2 textFps;

	[SerializeField]
	private TextV2 textFrameTime;

	private int lastFps;

	private int lastMaxFrameTime;

	private Queue<float> samples = new Queue<float>();
}
