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

	/// <summary>
	/// Lists the gap between each pair of consecutive checkpoints, then the first-to-last total.
	/// Checkpoints 1.0, 1.5 and 2.25 give time2-1: 0.500, time3-2: 0.750 and time(total): 1.250.
	/// Fewer than two checkpoints give no data.
	/// </summary>
	public override string ToString()
	{
		int num = 0;
		int count = this.timeList.Count;
		if (count < 2)
		{
			return this._prefix + " no time data";
		}
		StringBuilder stringBuilder = new StringBuilder();
		float num2 = 0f;
		float num3 = 0f;
		using (List<float>.Enumerator enumerator = this.timeList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				float current = enumerator.Current;
				num++;
				if (num == 1)
				{
					num3 = current;
				}
				else
				{
					num2 = num3;
					num3 = current;
					stringBuilder.AppendFormat("{0} time{1}-{2}: {3:0.000}", new object[]
					{
						this._prefix,
						num,
						num - 1,
						num3 - num2
					}).AppendLine();
				}
			}
		}
		stringBuilder.AppendFormat("{0} time(total): {1:0.000}", this._prefix, this.timeList[count - 1] - this.timeList[0]).AppendLine();
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Virtual so a subclass can use another clock. realtimeSinceStartup ignores Time.timeScale.
	/// </summary>
	public virtual float GetCurrentTime()
	{
		return Time.realtimeSinceStartup;
	}
}
