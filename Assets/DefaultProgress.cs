/*
 * Holds a progress value, a completion flag and a message in public fields that the IProgressable
 * properties read and write directly, with no checks.
 */
using System;

public class DefaultProgress : IProgressable
{
    public float progress;

	public bool isFinish;
	
	public string message;

	#region IProgressable implementation
		
	public float Progress 
	{
		get
		{
			return progress;
		}

		set
		{
			progress = value;
		}
	}

	public bool IsFinish
	{
		get
		{
			return isFinish;
		}

		set
		{
			isFinish = value;
		}
	}

	public string Message
	{
		get
		{
			return message;
		}

		set
		{
			message = value;
		}
	}
	#endregion 
}
