// Stand-in for the Android app's Java classes that the scripts call through AndroidJavaClass
// (jp.selrozo.carapp.unityinterface.*). Each call to the native view is printed as [native] and
// kept in Native.Calls; init and init2D are answered through ViewController.Callback, as the app
// does when its views are ready.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace jp.selrozo.carapp.unityinterface.util
{
	public class ContentsPathDirectory
	{
		static readonly ContentsPathDirectory instance = new ContentsPathDirectory();
		public static ContentsPathDirectory getInstance() { return instance; }
		public string GetApplicationRoot() { return Application.persistentDataPath; }
	}

	public class DeviceStatus
	{
		public static bool isNetWork() { return true; }

		public static long getStorageFree()
		{
			return new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace;
		}
	}
}

namespace jp.selrozo.carapp.unityinterface.controller
{
	public class ViewController
	{
		static readonly ViewController instance = new ViewController();
		public static ViewController getInstance() { return instance; }

		void Record(string name, params object[] args)
		{
			string line = name + "(" + string.Join(", ", args.Select(a => a is string[] ? "[" + string.Join(", ", (string[])a) + "]" : Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")";
			Native.Calls.Add(line);
			Console.WriteLine("[native] " + line);
		}

		public void init(string objectName, int viewpointCount, int backgroundCount)
		{
			Record("init", objectName, viewpointCount, backgroundCount);
			Engine.SendMessage(objectName, "Callback", "{\"method\":\"initComplete\"}");
		}

		public void init2D(string objectName)
		{
			Record("init2D", objectName);
			Engine.SendMessage(objectName, "Callback", "{\"method\":\"init2DComplete\"}");
		}

		public void ShowTouchPointList(float x, float y, string[] names, string[] links, int count) { Record("ShowTouchPointList", x, y, names, links, count); }
		public void ShowContentsDownloadButton() { Record("ShowContentsDownloadButton"); }
		public void DownloadCompleteCallback(string downloadType, string result, bool hasContents) { Record("DownloadCompleteCallback", downloadType, result, hasContents); }
		public void ShowCarCompleteCallback() { Record("ShowCarCompleteCallback"); }
		public void ChangeViewpointCompleteCallback() { Record("ChangeViewpointCompleteCallback"); }
		public void ChangeBackgroundCompleteCallback() { Record("ChangeBackgroundCompleteCallback"); }
		public void GetAvailableCarListCallback(string json) { Record("GetAvailableCarListCallback", json); }
		public void ChangeCarCallback(bool isSuccess, string carName, string generationName) { Record("ChangeCarCallback", isSuccess, carName, generationName); }
	}
}

public static class Native
{
	/// <summary>The calls the scripts made on the native view, oldest first.</summary>
	public static readonly List<string> Calls = new List<string>();
}
