/*
 * Records timestamps in call order and formats them as the gap between each pair of neighbouring
 * samples plus the overall span. Add() with no argument takes its stamp from GetCurrentTime, which
 * uses Unity's real time since startup unless a subclass overrides it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DebugTimeCounter
{
	private List<float> timeList;

	private string _prefix = string.Empty;

	public string Prefix
	{
		get
		{
			return this._prefix;
		}
		set
		{
			this._prefix = value;
		}
	}

	public DebugTimeCounter()
	{
		this.timeList = new List<float>();
	}

	public void Add()
	{
		this.Add(this.GetCurrentTime());
	}

	public void Add(float value)
	{
		this.timeList.Add(value);
	}

	public override string ToString()
	{
		int number = 0;
		int count = this.timeList.Count;
		// One sample has no interval to report, so at least two are needed.
		if (count < 2)
		{
			return this._prefix + " no time data";
		}
		StringBuilder stringBuilder = new StringBuilder();
		float previousTime = 0f;
		float currentTime = 0f;
		foreach (float time in this.timeList)
		{
			number++;
			if (number == 1)
			{
				currentTime = time;
			}
			else
			{
				previousTime = currentTime;
				currentTime = time;
				// For samples 1.0, 1.5 and 2.25 this writes "time2-1: 0.500" and then "time3-2:
				// 0.750".
				stringBuilder.AppendFormat("{0} time{1}-{2}: {3:0.000}", this._prefix, number, number - 1, currentTime - previousTime).AppendLine();
			}
		}
		// The total is last minus first, 1.250 in the example above, not a sum of the gaps.
		stringBuilder.AppendFormat("{0} time(total): {1:0.000}", this._prefix, this.timeList[count - 1] - this.timeList[0]).AppendLine();
		return stringBuilder.ToString();
	}

	public virtual float GetCurrentTime()
	{
		return Time.realtimeSinceStartup;
	}
}
