using UnityEngine;

public class InputUtil{

	/// <summary>
	/// タップもしくはクリックを判定
	/// </summary>
	/// <returns><c>true</c>, if position is clicked or tapped, <c>false</c> otherwise.</returns>
	public static bool CheckClick()
	{
		// With exactly one touch only its Began phase counts; multi-touch falls through to the
		// mouse check.
		if (Input.touchCount == 1) {
			return (Input.GetTouch(0).phase == TouchPhase.Began);
		}
		if (Input.GetKeyDown (KeyCode.Mouse0)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 与えられたキーコードのどれかが押されていたらtrue
	/// </summary>
	/// <returns><c>true</c>, if key any was gotten, <c>false</c> otherwise.</returns>
	/// <param name="keycodes">Keycodes.</param>
	public static bool GetKeyAny( params KeyCode[] keycodes )
	{
		foreach( var code in keycodes ){
			if(Input.GetKey(code)) {
				return true;				
			}
		}
		return false;
	}
	
	/// <summary>
	/// マウスから出たrayを返却する
	/// </summary>
	/// <returns>The mouse point ray.</returns>
	public static Ray GetMousePointRay()
	{
		// Camera.main is null when no camera is tagged MainCamera, and the overload then throws.
		return GetMousePointRay( Camera.main );
	}

	/// <summary>
	/// マウスから出たrayを返却する
	/// </summary>
	/// <returns>The mouse point ray.</returns>
	public static Ray GetMousePointRay(Camera camera)
	{
		return camera.ScreenPointToRay( Input.mousePosition );
	}
}
