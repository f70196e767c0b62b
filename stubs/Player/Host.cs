// Stand-in for the Unity player that hosts the scene: builds the "top" scene (the objects,
// components and inspector values a scene file would hold), runs frames and takes the console
// commands (a JSON message for ViewController.Callback, click, tap, drag, scroll, screen, scene, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Host
{
	static readonly Queue<Action> inputSteps = new Queue<Action>();

	public static void Start()
	{
		Engine.RegisterScene(BaseSceneMain.SCENE_TOP, BuildTopScene);
		Application.LoadLevel(BaseSceneMain.SCENE_TOP);
	}

	public static void BuildTopScene()
	{
		var carAssets = new GameObject("CarAssetContainer");
		var touchPoints = new GameObject("TouchPointContainer");
		var surround = new GameObject("SurroundContainer");

		var lookTarget = new GameObject("LookTarget") { tag = "LookTarget" };
		lookTarget.transform.position = new Vector3(0, 0.8f, 0);
		var mainCamera = new GameObject("MainCamera") { tag = "MainCamera" };
		mainCamera.AddComponent<Camera>();
		mainCamera.transform.position = new Vector3(3, 1.6f, -4);
		mainCamera.transform.LookAt(lookTarget.transform);
		var outside = mainCamera.AddComponent<OutsideCamera>();
		outside.targetCamera = mainCamera;
		outside.lookTarget = lookTarget;

		var innerObject = new GameObject("InnerCamera") { tag = "MainCamera" };
		var inner = innerObject.AddComponent<InnerCamera>();
		inner.targetCamera = innerObject.AddComponent<Camera>();
		inner.rotateObject = innerObject;

		var uiCamera = new GameObject("UICamera");
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<UICamera>();
		uiCamera.transform.position = new Vector3(0, 100, -10);
		var touchPointGui = new GameObject("TouchPointGUI");
		touchPointGui.transform.position = new Vector3(0, 100, 0);

		var button = Engine.NewAsset("TouchPointButton");
		button.AddComponent<UIButton>();
		button.AddComponent<UIButtonScale>();

		var scriptManager = new GameObject("SceneMain") { tag = "ScriptManager" };
		var sceneMain = scriptManager.AddComponent<SceneMain>();
		sceneMain.carAssetContainer = carAssets;
		var touchPointManager = scriptManager.AddComponent<TouchPointManager>();
		touchPointManager.touchPointContainer = touchPoints;
		touchPointManager.guiContainer = touchPointGui;
		touchPointManager.touchPointPrefab = button;
		touchPointManager.touchPointPrefabBig = button;
		var env = scriptManager.AddComponent<EnvManager>();
		env.surroundContainer = surround;
		env.surroundPaths = new[] { "surround/surround_0", "surround/surround_1" };
		env.reflectionPaths = new[] { "reflection/reflection_0", "reflection/reflection_1" };
		scriptManager.AddComponent<ViewpointManager>();

		var changer = new GameObject("CameraChanger").AddComponent<CameraChanger>();
		changer.outerCamera = outside;
		changer.innerCamera = inner;

		var debug = new GameObject("DebugWindowChanger");
		debug.AddComponent<DebugWindowChanger>().visibility = true;
		debug.AddComponent<WebviewDebugWindow>();
		debug.AddComponent<MemoryChecker>();
		debug.AddComponent<EnviromentSamole>();
	}

	/// <summary>Applies the next scripted input step, then runs one frame.</summary>
	public static void Step()
	{
		// One queued step is applied per frame, so scripted input unfolds over frames, where the
		// Unity player reads the device instead of a queue.
		if (inputSteps.Count > 0) inputSteps.Dequeue()();
		Engine.Frame();
	}

	static float F(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	/// <summary>Runs one console command; false for quit.</summary>
	public static bool Run(string line)
	{
		line = line.Trim();
		if (line.StartsWith("{"))
		{
			var target = GameObject.FindObjectOfType(typeof(ViewController)) as ViewController;
			if (target == null) Console.WriteLine("no ViewController in the scene yet");
			else Engine.SendMessage(target.name, "Callback", line);
			return true;
		}
		var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		switch (words[0])
		{
			case "quit":
				return false;
			case "click":
				GUI.Click(line.Substring("click".Length).Trim());
				break;
			case "tap":
				if (!UICamera.Tap(F(words[1]), F(words[2]))) Console.WriteLine("nothing to tap there");
				break;
			case "drag":
				var from = new Vector3(F(words[1]), F(words[2]), 0);
				var to = new Vector3(F(words[3]), F(words[4]), 0);
				inputSteps.Enqueue(() => { Input.mousePosition = from; Input.SetKey(KeyCode.Mouse0, true); });
				// For example, "drag 0 0 100 0" queues a press at x 0, ten moves to x 10, 20 …
				// 100, and then a release: twelve frames in all.
				for (int i = 1; i <= 10; i++)
				{
					var point = from + (to - from) * (i / 10f);
					inputSteps.Enqueue(() => Input.mousePosition = point);
				}
				inputSteps.Enqueue(() => Input.SetKey(KeyCode.Mouse0, false));
				break;
			case "scroll":
				var amount = F(words[1]);
				inputSteps.Enqueue(() => Input.SetAxis("Mouse ScrollWheel", amount));
				inputSteps.Enqueue(() => Input.SetAxis("Mouse ScrollWheel", 0));
				break;
			case "screen":
				foreach (var text in GUI.Lines) Console.WriteLine(text);
				var ui = UICamera.mainCamera;
				foreach (UIEventListener listener in GameObject.FindObjectsOfType(typeof(UIEventListener)))
				{
					var point = ui.WorldToScreenPoint(listener.transform.position);
					Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[touchpoint] {0} at {1:0} {2:0}", listener.name, point.x, point.y));
				}
				break;
			case "scene":
				foreach (var root in Engine.SceneRoots()) Print(root.transform, 0);
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
		return true;
	}

	static void Print(Transform t, int depth)
	{
		var go = t.gameObject;
		var text = string.Format(CultureInfo.InvariantCulture, "{0}{1} [{2}]{3} at {4}", new string(' ', depth * 2), go.name, go.tag, go.activeSelf ? "" : " (inactive)", t.position);
		if (go.renderer != null && go.renderer.sharedMaterial != null)
			text += " material " + go.renderer.sharedMaterial.name + " " + go.renderer.sharedMaterial.color;
		if (go.camera != null)
			text += string.Format(CultureInfo.InvariantCulture, " camera euler {0} fov {1:0.##}", t.rotation.eulerAngles, go.camera.fieldOfView);
		Console.WriteLine(text);
		foreach (Transform child in t) Print(child, depth + 1);
	}
}
