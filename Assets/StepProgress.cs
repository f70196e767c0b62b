/*
 * Tracks progress over a fixed number of steps: NextStep advances the whole steps,
 * CurrentStepProgress holds the fraction within the current step, and Progress and Message are
 * computed from these.
 */
using System;


public class StepProgress : IProgressable
{
	private int _maxStep;
	private int _currentStep;

	private string _message;

	private float _currentStepProgress;

    public string messageFormat = "{0:0}%";

	public StepProgress(int maxStep)
	{
		_maxStep = maxStep;
	}

	#region 实现IProgressable的方法

	public int MaxStep
	{
		get { return _maxStep; }
	}

	public int CurrentStep
	{
		get { return _currentStep; }
	}

	public string Message
	{
		get
		{
			// A message that has been set takes priority over the computed percentage.
			if (!string.IsNullOrEmpty (_message)) 
			{
				return _message;
			}
			if (this._maxStep == 0) {
				return "0%";
			}

			// With 5 steps, CurrentStep 1 and CurrentStepProgress 0.5, Progress is 1.5/5 = 0.3,
			// shown as "30%".
			return string.Format(messageFormat, Progress * 100);
		}

		set
		{
			_message = value;
		}
	}

	public float Progress
	{
		get
		{
			if (_maxStep < 1)
			{
				return 0f;
			}

			if (IsFinish)
			{
				return 1f;
			}

			return (this.CurrentStepProgress + CurrentStep) / MaxStep;
		}
	}

	public float CurrentStepProgress
	{
		get
		{
			return _currentStepProgress;	
		}
		set
		{
			_currentStepProgress = value;
		}
	}

	public bool IsFinish
	{
		get
		{
			return CurrentStep >= MaxStep;
		}
		set
		{
			// The value is ignored, and moving CurrentStep to MaxStep makes the getter return
			// true.
			_currentStep = MaxStep;
		}
	}

	#endregion

	#region 自己的方法

	public void NextStep()
	{
		if (IsFinish)
		{
			return;
		}

		_currentStep++;
		// The in-step fraction is cleared so it does not carry into the new step.
		_currentStepProgress = 0;
	}

	#endregion
}
