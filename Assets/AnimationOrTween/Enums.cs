namespace AnimationOrTween
{
	/// <summary>
	/// NGUI events that can trigger the tween.
	/// </summary>

	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

	/// <summary>
	/// Direction that the tweening function will take.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// The values are signs: -1 reverse, 1 forward, with Toggle as 0 so it flips the current
		/// direction.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// Disable condition to apply when the tween finishes.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Matched against Direction values, so keep these numbers aligned with Direction.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// Enable condition to apply before the tween, when the Play function is used.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}
