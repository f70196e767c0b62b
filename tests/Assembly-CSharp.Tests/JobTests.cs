/*
 * Drives one job of the scene per fact, end to end: each fact boots the scene, sends the same JSON
 * messages the native app would, answers dialogs by their text and waits on calls recorded in
 * Native.Calls or on files under the persistent path. The server side is a folder of files, so a
 * failure is staged by moving a server file away and is always undone in a finally block, because
 * later facts read the same files. Helpers such as DownloadAndExtract and DownloadCatalog bundle
 * the send, confirm and wait sequence that several facts share.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test a job, driven as the native app drives the scene.</summary>
public class JobTests
{
	[Fact]
	public void BootDownloadsAppContentsNativeDataAndStartsIn2DThen3D()
	{
		World.Reset();
		Host.Start();
		World.Answer("ご利用規約", "OK");
		var progress = new System.Collections.Generic.List<string>();
		// World.Slow is set only while the progress labels are gathered, and the finally block
		// clears it even when the wait fails, so later facts are not affected.
		World.Slow = "howtouse";
		// The predicate runs on each pass of RunUntil, so every progress label drawn at any point
		// before init2D is collected, not only the last one.
		try { World.RunUntil(() => { progress.AddRange(GUI.Lines.Where(l => l.Contains("/100"))); return World.Called("init2D("); }); }
		finally { World.Slow = null; }
		Assert.Contains("  [label] 50/100", progress);
		Assert.True(File.Exists(World.Persistent("appcontents/term/index.html")));
		Assert.True(File.Exists(World.Persistent("appcontents/howtouse/index.html")));
		// The sample car's contents are still arriving after 2D starts, so the test waits for the
		// last thumbnail before checking the other files.
		World.RunUntil(() => File.Exists(World.Persistent("samplecar/1/contents/library_cnt/thumbnail/cat001.jpg")));
		Assert.True(File.Exists(World.Persistent("samplecar/1/contents/root/img/no_3dmodel_phone.jpg")));
		Assert.True(File.Exists(World.Persistent("samplecar/1/contents/root/jsonData/news_list.json")));
		Assert.True(File.Exists(World.Persistent("webversion")));
		Assert.Equal("1", SceneStatus.Instance.CarStatus.TermVersion);

		// Accepting the contents download moves the scene on from 2D to the full init call.
		World.Answer("コンテンツをダウンロードします", "OK");
		World.RunUntil(() => World.Called("init("));
		// The last native call must be init, made from ViewController and ending in the arguments
		// 3 and 2.
		Assert.Contains("init(ViewController", Native.Calls.Last());
		Assert.EndsWith(", 3, 2)", Native.Calls.Last());
		Assert.NotNull(GameObject.Find("setting"));
	}

	[Fact]
	public void DownloadCarContentsAfterACancelledStartInstallsAndReloads()
	{
		World.BootFresh();
		World.Answer("コンテンツをダウンロードします", "Cancel");
		World.RunUntil(() => World.Called("ShowContentsDownloadButton"));

		// The model download fails and the retry is declined: the downloaded contents zip is kept for the next try.
		var model = World.ServerFile("samplecar/1/model/Android/model_1.zip");
		// With the zip gone the server cannot serve the model; the finally block puts it back
		// before any assert can fail.
		File.Move(model, model + ".away");
		try
		{
			World.Send("{\"method\":\"DownloadCarContents\"}");
			World.Answer("コンテンツをダウンロードします", "OK");
			World.Answer("再度ダウンロードしますか？", "Cancel");
			World.Answer("TOP画面より再度ダウンロードをお試しください。", "OK");
			World.RunUntil(() => World.Called("DownloadCompleteCallback"));
		}
		finally { File.Move(model + ".away", model); }
		// Only the contents zip reached temp before the model failed, and it is not deleted after
		// the cancel.
		Assert.True(File.Exists(World.Persistent("temp/contents_1.zip")));

		// Cleared so the wait below matches the callback of the second attempt and not the first
		// one.
		Native.Calls.Clear();
		World.Send("{\"method\":\"DownloadCarContents\"}");
		// This time only the model dialog is answered, because the contents zip from the failed
		// attempt is reused.
		World.Answer("3Dモデルをダウンロードします", "OK");
		World.RunUntil(() => World.Called("DownloadCompleteCallback"));
		Assert.Contains("DownloadCompleteCallback(CarContents:Sample Car:1, success, True)", Native.Calls);
		Assert.True(File.Exists(World.Persistent("samplecar/1/model/setting.assetbundle")));
		Assert.True(File.Exists(World.Persistent("samplecar/1/contents/root/jsonData/touchpoint.json")));
		// After a successful install, both downloaded zips are removed from temp.
		Assert.False(File.Exists(World.Persistent("temp/model_1.zip")));
		Assert.False(File.Exists(World.Persistent("temp/contents_1.zip")));
		World.RunUntil(() => World.Called("init("));
	}

	/// <summary>
	/// Boots an installed car, requests one download, confirms the dialog whose text contains
	/// confirm, then checks the exact callback and one extracted file.
	/// </summary>
	static void DownloadAndExtract(string method, string confirm, string callback, string extracted)
	{
		World.BootInstalled();
		World.Send("{\"method\":\"" + method + "\"}");
		World.Answer(confirm, "OK");
		World.RunUntil(() => World.Called("DownloadCompleteCallback"));
		Assert.Contains(callback, Native.Calls);
		Assert.True(File.Exists(World.Persistent(extracted)));
	}

	[Fact]
	public void DownloadEmanualExtractsAndRecordsItsVersion()
	{
		DownloadAndExtract("DownloadEmanual", "e-manual", "DownloadCompleteCallback(Emanual, success, True)", "samplecar/1/contents/e_manual_cnt/index.html");
		// A successful e-manual install is written to the local version file.
		Assert.Contains("emanual", File.ReadAllText(World.Persistent("version")));
	}

	[Fact]
	public void DownloadFaqExtracts()
	{
		DownloadAndExtract("DownloadFaq", "FAQ", "DownloadCompleteCallback(Faq, success, True)", "samplecar/1/contents/faq_cnt/index.html");
	}

	[Fact]
	public void DownloadNewsListSavesTheList()
	{
		World.BootInstalled();
		// Deleting the list first means the file found afterwards can only come from this
		// download, and it must match the server copy byte for byte as text.
		File.Delete(World.Persistent("samplecar/1/contents/root/jsonData/news_list.json"));
		World.Send("{\"method\":\"DownloadNewsList\"}");
		World.RunUntil(() => World.Called("DownloadCompleteCallback"));
		Assert.Contains("DownloadCompleteCallback(NewsList, success, True)", Native.Calls);
		Assert.Equal(File.ReadAllText(World.ServerFile("samplecar/1/jsondata/news_list.json")),
			File.ReadAllText(World.Persistent("samplecar/1/contents/root/jsonData/news_list.json")));
	}

	static void DownloadCatalog()
	{
		// The catalog's URL and size come in the message itself rather than from the version data.
		World.Send("{\"method\":\"DownloadCatalog\",\"arg\":{\"catalogId\":\"cat001\",\"url\":\"" + World.ServerUrl + "/samplecar/1/catalog/cat001.zip\",\"size\":0.01}}");
		World.Answer("データをダウンロードします", "OK");
		World.RunUntil(() => World.Called("DownloadCompleteCallback"));
		Assert.Contains("DownloadCompleteCallback(Catalog:cat001, success, True)", Native.Calls);
	}

	[Fact]
	public void DownloadCatalogKeepsTheFileOnAndroidAndExtractsItElsewhere()
	{
		// The stub's platform defaults to Android when UNITY_PLATFORM is unset, and there the zip
		// is stored unchanged under the catalog id.
		World.BootInstalled();
		DownloadCatalog();
		Assert.Equal(File.ReadAllBytes(World.ServerFile("samplecar/1/catalog/cat001.zip")),
			File.ReadAllBytes(World.Persistent("samplecar/1/contents/library_cnt/catalog/cat001")));

		World.BootInstalled();
		// Set after the reboot, so this second download runs as a Linux player: the zip is
		// extracted into a folder and no catalog_ temp file is left.
		Application.platform = RuntimePlatform.LinuxPlayer;
		DownloadCatalog();
		Assert.True(File.Exists(World.Persistent("samplecar/1/contents/library_cnt/catalog/cat001/index.html")));
		Assert.Empty(Directory.GetFiles(World.Persistent("temp"), "catalog_*"));
	}

	[Fact]
	public void ShowCarPlacesPartsColorsTheBodyAndShowsTouchPointsOfTheGrade()
	{
		World.BootInstalled();
		// Grade 1 with its default parts gives three option objects, a body whose material green
		// channel is 0.1, and one touch point.
		World.ShowCar("1");
		Assert.Equal(new[] { "body_std", "spoiler", "wheel_a" }, GameObject.FindGameObjectsWithTag("Option").Select(g => g.name).OrderBy(n => n));
		Assert.All(GameObject.FindGameObjectsWithTag("CarBody"), body => Assert.Equal(0.1f, body.renderer.sharedMaterial.color.g, 3));
		Assert.Single(GameObject.FindObjectsOfType(typeof(TouchPointGameObject)));

		// Grade 0 with an explicit part list places only those parts and shows two touch points.
		World.ShowCar("0", "\"body_std\",\"wheel_b\"");
		Assert.Equal(new[] { "body_std", "wheel_b" }, GameObject.FindGameObjectsWithTag("Option").Select(g => g.name).OrderBy(n => n));
		Assert.Equal(2, GameObject.FindObjectsOfType(typeof(TouchPointGameObject)).Length);
	}

	[Fact]
	public void TouchPointsShowAndHideAndATapListsTheGradesDetails()
	{
		World.BootInstalled();
		World.ShowCar("1");
		var gui = TouchPointManager.Instance.guiContainer;
		// The touch point UI stays hidden until the native side asks for it.
		Assert.False(gui.activeSelf);
		World.Send("{\"method\":\"SwitchingExteriorTouchPoint\",\"arg\":{\"visible\":true}}");
		Assert.True(gui.activeSelf);
		// Two frames let the button take its place before its screen position is read.
		World.Frames(2);

		var button = (UIEventListener)GameObject.FindObjectOfType(typeof(UIEventListener));
		// The button's world position goes through the stub's perspective projection, so the tap
		// lands on it in screen pixels.
		var point = UICamera.mainCamera.WorldToScreenPoint(button.transform.position);
		Assert.True(Host.Run("tap " + point.x + " " + point.y));
		// The tap must reach the native side with the Headlamp title, its page and grade 1.
		Assert.Contains(Native.Calls, c => c.StartsWith("ShowTouchPointList(") && c.Contains("[Headlamp], [contents/root/p1.html], 1)"));

		World.Send("{\"method\":\"SwitchingExteriorTouchPoint\",\"arg\":{\"visible\":false}}");
		Assert.False(gui.activeSelf);
	}

	[Fact]
	public void SwitchingInExteriorChangesCameraAndParts()
	{
		World.BootInstalled();
		World.ShowCar();
		World.Send("{\"method\":\"SwitchingInExterior\",\"arg\":{\"viewpoint\":\"interior\"}}");
		// ShowCar already produced one ShowCarCompleteCallback, so the interior switch is done
		// only when there are two.
		World.RunUntil(() => World.Called("ShowCarCompleteCallback") && Native.Calls.Count(c => c == "ShowCarCompleteCallback()") == 2);
		// Camera.main picks an enabled camera tagged MainCamera, so the inner camera object must
		// carry that tag while the interior is shown.
		Assert.Equal("InnerCamera", Camera.main.name);
		Assert.Equal(new[] { "dashboard", "seat_std" }, GameObject.FindGameObjectsWithTag("Option").Select(g => g.name).OrderBy(n => n));

		World.Send("{\"method\":\"SwitchingInExterior\",\"arg\":{\"viewpoint\":\"exterior\"}}");
		// The exterior switch is the third completion: one from ShowCar and one from the interior
		// switch before it.
		World.RunUntil(() => Native.Calls.Count(c => c == "ShowCarCompleteCallback()") == 3);
		Assert.Equal("MainCamera", Camera.main.name);
		Assert.Contains("wheel_a", GameObject.FindGameObjectsWithTag("Option").Select(g => g.name));
	}

	[Fact]
	public void ChangeViewpointMovesTheInnerCamera()
	{
		World.BootInstalled();
		World.Send("{\"method\":\"ChangeViewpoint\",\"arg\":{\"id\":2}}");
		// The callback is checked straight after Send, so ChangeViewpoint finishes within the
		// call, with no frames in between.
		Assert.Contains("ChangeViewpointCompleteCallback()", Native.Calls);
		var inner = CameraChanger.Current.innerCamera.transform;
		Assert.Equal(new Vector3(0, 1.2f, 0.8f), inner.localPosition);
		// Viewpoint 2 sets the inner camera to (0, 1.2, 0.8), turned 180 degrees about y.
		Assert.Equal(180f, inner.localRotation.eulerAngles.y, 2);
	}

	[Fact]
	public void ChangeBackgroundReplacesTheSurround()
	{
		World.BootInstalled();
		World.Send("{\"method\":\"ChangeBackground\",\"arg\":{\"id\":1}}");
		World.RunUntil(() => World.Called("ChangeBackgroundCompleteCallback"));
		var surround = GameObject.Find("SurroundContainer").transform;
		// The container's children are enumerated through its Transform; exactly one surround must
		// remain.
		Assert.Equal(new[] { "surround_1" }, surround.Select(t => t.name));

		// A surround that can't be loaded leaves the shown one in place.
		var env = (EnvManager)GameObject.FindObjectOfType(typeof(EnvManager));
		// Pointing background 0 at a path that does not exist makes its load fail.
		env.surroundPaths[0] = "surround/missing";
		// Cleared so the wait below sees only the second callback.
		Native.Calls.Clear();
		World.Send("{\"method\":\"ChangeBackground\",\"arg\":{\"id\":0}}");
		World.RunUntil(() => World.Called("ChangeBackgroundCompleteCallback"));
		Assert.Equal(new[] { "surround_1" }, surround.Select(t => t.name));
	}

	[Fact]
	public void GetAvailableCarListAnswersWithTheWebVersionsCars()
	{
		World.BootInstalled();
		World.Send("{\"method\":\"GetAvailableCarList\"}");
		// The list is built from the web version data and marks the sample car as installed.
		Assert.Contains("GetAvailableCarListCallback({\"versionList\":[{\"Car\":\"Sample Car\",\"Generation\":\"1\",\"Installed\":true,\"DisplayModelYear\":\"Sample Car (2026)\",\"DefaultEngineType\":\"\"}]})", Native.Calls);
	}

	[Fact]
	public void ChangeCarRefusesAnUnknownCarAndReloadsForAKnownOne()
	{
		World.BootInstalled();
		World.Send("{\"method\":\"ChangeCar\",\"arg\":{\"Car\":\"Other Car\",\"Generation\":\"9\"}}");
		// An unknown car is refused without a reload.
		Assert.Contains("ChangeCarCallback(False, Other Car, 9)", Native.Calls);

		Native.Calls.Clear();
		World.Send("{\"method\":\"ChangeCar\",\"arg\":{\"Car\":\"Sample Car\",\"Generation\":\"1\"}}");
		Assert.Contains("ChangeCarCallback(True, Sample Car, 1)", Native.Calls);
		// A known car answers true and then reloads the scene, which ends in init again.
		World.RunUntil(() => World.Called("init("));
	}

	[Fact]
	public void ChangeCarWithoutReloadLetsTheNextShowCarLoadTheNewCarInTheExterior()
	{
		// With ReloadScene false, the next ShowCar loads the new car; grade 2 with colour W01
		// gives a body green channel of 0.95, and the exterior camera is back as main.
		void ChangeCarAndShowIt()
		{
			World.Send("{\"method\":\"ChangeCar\",\"arg\":{\"Car\":\"Sample Car\",\"Generation\":\"1\",\"ReloadScene\":false}}");
			World.ShowCar("2", "\"body_std\",\"wheel_b\"", "W01");
			Assert.Equal("MainCamera", Camera.main.name);
			Assert.Equal(new[] { "body_std", "wheel_b" }, GameObject.FindGameObjectsWithTag("Option").Select(g => g.name).OrderBy(n => n));
			Assert.All(GameObject.FindGameObjectsWithTag("CarBody"), body => Assert.Equal(0.95f, body.renderer.sharedMaterial.color.g, 3));
		}
		World.BootInstalled();
		World.ShowCar();
		ChangeCarAndShowIt();
		World.Send("{\"method\":\"SwitchingInExterior\",\"arg\":{\"viewpoint\":\"interior\"}}");
		// Two completions: one from the first ShowCar and one from the interior switch, which
		// leaves the interior showing before the second round.
		World.RunUntil(() => Native.Calls.Count(c => c == "ShowCarCompleteCallback()") == 2);
		ChangeCarAndShowIt();
	}

	[Fact]
	public void SetEnableUnityTouchEventStopsCamerasAndTaps()
	{
		World.BootInstalled();
		World.ShowCar();
		World.Send("{\"method\":\"SwitchingExteriorTouchPoint\",\"arg\":{\"visible\":true}}");
		// Turning touch off disables the outer camera and the interaction flag, and taps that
		// would otherwise hit a touch point reach no native call.
		World.Send("{\"method\":\"SetEnableUnityTouchEvent\",\"arg\":{\"enabled\":false}}");
		Assert.False(CameraChanger.Current.outerCamera.enabled);
		Assert.False(SceneStatus.Instance.IsEnableUnityEnteraction);
		World.Frames(2);
		var button = (UIEventListener)GameObject.FindObjectOfType(typeof(UIEventListener));
		var point = UICamera.mainCamera.WorldToScreenPoint(button.transform.position);
		Host.Run("tap " + point.x + " " + point.y);
		Assert.DoesNotContain(Native.Calls, c => c.StartsWith("ShowTouchPointList"));
	}

	[Fact]
	public void DragTurnsAndScrollZoomsTheOuterAndInnerCameras()
	{
		World.BootInstalled();
		// 120 frames let the outer camera settle before its yaw and distance are taken as the
		// baseline.
		World.Frames(120);
		var outer = CameraChanger.Current.outerCamera;
		float yaw = outer.transform.rotation.eulerAngles.y;
		float distance = Vector3.Distance(outer.transform.position, outer.lookTarget.transform.position);
		// A 100-pixel horizontal drag must change the yaw by more than the assert's one-decimal
		// precision.
		Host.Run("drag 600 300 700 300");
		World.Frames(60);
		Assert.NotEqual(yaw, outer.transform.rotation.eulerAngles.y, 1);
		Host.Run("scroll 1");
		World.Frames(60);
		Assert.NotEqual(distance, Vector3.Distance(outer.transform.position, outer.lookTarget.transform.position), 2);

		World.Send("{\"method\":\"SwitchingInExterior\",\"arg\":{\"viewpoint\":\"interior\"}}");
		var inner = CameraChanger.Current.innerCamera.transform;
		World.Frames(30);
		float innerYaw = inner.rotation.eulerAngles.y;
		Host.Run("drag 600 300 800 300");
		World.Frames(60);
		Assert.NotEqual(innerYaw, inner.rotation.eulerAngles.y, 1);
		var lens = CameraChanger.Current.innerCamera.targetCamera;
		float fieldOfView = lens.fieldOfView;
		Host.Run("scroll 1");
		World.Frames(60);
		// In the interior, one scroll step narrows the inner lens by 0.5 degrees instead of moving
		// the camera.
		Assert.Equal(fieldOfView - 0.5f, lens.fieldOfView, 0.05f);
	}

	[Fact]
	public void UnknownMethodAndBadJsonAreLogged()
	{
		World.BootInstalled();
		World.Send("{\"method\":\"NoSuchMethod\"}");
		World.Send("{not json");
		var log = (DebugView)GameObject.FindObjectOfType(typeof(DebugView));
		// Both failures end up as records in the DebugView log instead of exceptions.
		Assert.Contains(log.records, r => r.Message == "NoSuchMethod - 不明なメソッド名です");
		Assert.Contains(log.records, r => r.Message == "json parse error");
	}

	[Fact]
	public void DebugWindowsShowTheLogWithFiltersAndClear()
	{
		World.BootInstalled();
		// The label is matched as it is drawn, including its spelling.
		Assert.True(World.Showing("[textarea] parsistent path:" + Application.persistentDataPath));
		Assert.True(World.Showing("{\"method\":\"initComplete\"}"));

		GUI.Click("DebugView");
		World.Frames(2);
		Assert.True(World.Showing("[window] DebugView"));
		Assert.True(World.Showing("[item] [I]"));
		// Switching the window page shows the per-class toggles.
		GUI.Click("<");
		World.Frames(2);
		Assert.True(World.Showing("[toggle] ViewController (on)"));
		// Toggling INFO filters out the info items; Clear then empties the list, including the
		// class toggles.
		GUI.Click("INFO");
		World.Frames(3);
		Assert.False(World.Showing("[item] [I]"));
		GUI.Click("Clear");
		World.Frames(3);
		Assert.False(World.Showing("[toggle] ViewController"));

		var output = new StringWriter();
		var console = System.Console.Out;
		// Console output is captured only for the Profile click and restored before the assert, so
		// a failure does not leave the console redirected.
		System.Console.SetOut(output);
		GUI.Click("Profile");
		World.Frames(1);
		System.Console.SetOut(console);
		Assert.Contains("[error] *** Disable profiler ***", output.ToString());
	}
}
