/*
 * Draws an IMGUI window that collects log lines and shows them in a draggable, scrollable text
 * area. AddLog only appends a line and sets a flag. Update rebuilds the displayed text on the next
 * frame and, while activateOnChanged is set, makes this window current in DebugWindowChanger.
 * OnGUI draws the window only when the changer's visibility is on and this window is the current
 * one.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class WebviewDebugWindow : MonoBehaviour
{
	private static WebviewDebugWindow currentInstance;

	private bool visibility;

	private Rect windowRect = new Rect(0f, 50f, 400f, 200f);

	private Vector2 scroll = default(Vector2);

	private string debugText = "=== deug text here ===";

	private List<string> logList = new List<string>();

	private bool logChanged;

	private bool activateOnChanged = true;

	public GUISkin normalSkin;

	public GUISkin hiresSkin;

	private GUISkin currentSkin;

	private void Start()
	{
		// Registering the same name a second time would throw, so a second instance fails here.
		DebugWindowChanger.RegisterWindow("WebviewDebug", this);
		WebviewDebugWindow.currentInstance = this;
		// The window gets half the screen width and two thirds of its height, so 1280x720 gives
		// 640x480.
		this.windowRect = new Rect(0f, 50f, Screen.width / 2, Screen.height - Screen.height / 3);
	}

	private void Update()
	{
		if (this.logChanged)
		{
			this.UpdateLog();
			this.logChanged = false;
		}
	}

	private void OnGUI()
	{
		if (DebugWindowChanger.Instance.visibility && DebugWindowChanger.IsCurrent(this))
		{
			this.UpdateSkin();
			// The returned rect is stored so that dragging the window persists between frames.
			this.windowRect = GUI.Window(1, this.windowRect, this.ShowWebViewDebugWindow, "WebviewDebug");
		}
	}

	private void UpdateSkin()
	{
		// Wider screens use the high-resolution skin if one is assigned. Otherwise the normal skin
		// is used if assigned, and if neither is set GUI.skin stays unchanged.
		if (Screen.width > 800 && this.hiresSkin != null)
		{
			GUI.skin = this.hiresSkin;
		}
		else if (this.normalSkin != null)
		{
			GUI.skin = this.normalSkin;
		}
	}

	private void UpdateLog()
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (string log in this.logList)
		{
			stringBuilder.AppendLine(log);
		}
		this.debugText = stringBuilder.ToString();
		if (this.activateOnChanged)
		{
			DebugWindowChanger.Activate(this);
		}
	}

	public static void AddLog(string text)
	{
		// Lines logged before any instance has started are dropped.
		if (WebviewDebugWindow.currentInstance == null)
		{
			return;
		}
		WebviewDebugWindow.currentInstance.logList.Add(text);
		WebviewDebugWindow.currentInstance.logChanged = true;
	}

	private void ShowWebViewDebugWindow(int windowId)
	{
		if (GUILayout.Button("clear"))
		{
			this.debugText = string.Empty;
			// The list is cleared along with the text, so the next rebuild does not bring the old
			// lines back.
			this.logList.Clear();
		}
		this.scroll = GUILayout.BeginScrollView(this.scroll);
		// Edits typed into the area are kept only until a new log line triggers a rebuild from
		// logList.
		this.debugText = GUILayout.TextArea(this.debugText, GUILayout.MinWidth(400f), GUILayout.MinHeight(800f));
		GUILayout.EndScrollView();
		GUI.DragWindow();
	}
}
