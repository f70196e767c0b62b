/*
 * Modal dialogs drawn with IMGUI. The static factories create a numbered GameObject that holds the
 * view, sized to the middle half of the screen, and OnGUI draws the window each frame while
 * IsShowWindow is set. Plain alerts end when OK or Cancel sets Response, which ShowModal polls
 * once per frame before closing; ShowAlert wraps that and also destroys the object. Progress views
 * never set Response: the caller updates them through UpdateAlertProgresView, and their Cancel
 * button only hides the window.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 確認・エラー・進捗ダイアログ（IMGUIで表示）
/// </summary>
public class UIAlertView : MonoBehaviour
{
	public enum AlertType
	{
		OK,
		YesNo,
	}

	public enum ProgressType
	{
		Bar,
		Activity,
	}

	private string title;
	private string message;
	private AlertType alertType;
	private bool isProgress = false;
	private float progressMax;
	private float progress;
	private bool showCancelButton = false;
	private Rect windowRect;

	/// <summary>"ok" or "cancel" once a button is pressed</summary>
	public string Response { get; private set; }

	public bool IsShowWindow { get; private set; }

	private static UIAlertView Create(string title, string message)
	{
		UIAlertView view = GameObjectUtil.CreateObjectAddNumber<UIAlertView>("UIAlertView", null);
		view.title = title;
		view.message = message;
		// With integer division on a 1920×1080 screen, this gives a 960×540 window at (480, 270).
		view.windowRect = new Rect(Screen.width / 4, Screen.height / 4, Screen.width / 2, Screen.height / 2);
		return view;
	}

	public static UIAlertView CreateAlert(string title, string message, AlertType alertType)
	{
		UIAlertView view = Create(title, message);
		view.alertType = alertType;
		return view;
	}

	public static UIAlertView CreateProgress(string title, string message, float min, float max, ProgressType progressType, bool showCancelButton)
	{
		UIAlertView view = Create(title, message);
		view.isProgress = true;
		view.progress = min;
		view.progressMax = max;
		view.showCancelButton = showCancelButton;
		return view;
	}

	/// <summary>
	/// 表示して、ボタンが押されるまで待つ
	/// </summary>
	public IEnumerator ShowModal()
	{
		// Cleared first so that a response left over from an earlier showing doesn't end the wait
		// at once.
		Response = null;
		Show();
		while (Response == null)
		{
			yield return null;
		}
		Close();
	}

	/// <summary>
	/// 表示してボタンが押されたら破棄する
	/// </summary>
	public static IEnumerator ShowAlert(string title, string message, AlertType alertType)
	{
		UIAlertView view = CreateAlert(title, message, alertType);
		IEnumerator ie = view.ShowModal();
		// Forwards each yield, so the caller's coroutine also waits frame by frame.
		while (ie.MoveNext())
		{
			yield return ie.Current;
		}
		view.Destroy();
	}

	public void Show()
	{
		IsShowWindow = true;
	}

	public void Close()
	{
		IsShowWindow = false;
	}

	public void UpdateAlertProgresView(string message, float progress)
	{
		this.message = message;
		this.progress = progress;
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}

	void OnGUI()
	{
		if (IsShowWindow)
		{
			// The instance id serves as the window id, which keeps several open dialogs distinct.
			windowRect = GUILayout.Window(GetInstanceID(), windowRect, ShowWindow, title);
		}
	}

	private void ShowWindow(int windowId)
	{
		GUILayout.Label(message);
		if (isProgress)
		{
			// The format rounds to whole numbers, so 42.6 of 100 shows as 43/100.
			GUILayout.Label(string.Format("{0:0}/{1:0}", progress, progressMax));
			if (showCancelButton && GUILayout.Button("Cancel"))
			{
				Close();
			}
			return;
		}
		GUILayout.BeginHorizontal();
		if (alertType == AlertType.YesNo && GUILayout.Button("Cancel"))
		{
			Response = "cancel";
		}
		if (GUILayout.Button("OK"))
		{
			Response = "ok";
		}
		GUILayout.EndHorizontal();
	}
}
