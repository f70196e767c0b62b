using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene as the player runs it, against a content server on this machine that serves the tree
/// stubs/content/build.py makes from the sample sources; data and persistent paths point at a temporary folder.
/// </summary>
static class World
{
	public static readonly string Server;
	public static readonly string Repo;
	public static readonly string ServerUrl;
	static readonly string root = Path.Combine(Path.GetTempPath(), "carapp-tests-" + Guid.NewGuid().ToString("N"));
	static readonly string installed = Path.Combine(root, "installed");

	static World()
	{
		var repo = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(repo, "CarApp.sln"))) repo = Path.GetDirectoryName(repo);
		Repo = repo;
		HttpListener listener = null;
		int port;
		for (port = 18080; port < 18180; port++)
		{
			try { listener = new HttpListener(); listener.Prefixes.Add("http://127.0.0.1:" + port + "/"); listener.Start(); break; }
			catch (HttpListenerException) { }
		}
		ServerUrl = "http://127.0.0.1:" + port;
		Server = Path.Combine(root, "server");
		var build = System.Diagnostics.Process.Start("python3", new[] { Path.Combine(repo, "stubs", "content", "build.py"), Server, ServerUrl });
		build.WaitForExit();
		Assert.Equal(0, build.ExitCode);
		new Thread(() => Serve(listener)) { IsBackground = true }.Start();

		var assets = Path.Combine(root, "Assets");
		Copy(Path.Combine(repo, "Assets"), assets);
		var config = Path.Combine(assets, "StreamingAssets", "config", "appconfig.json");
		File.WriteAllText(config, File.ReadAllText(config).Replace("http://127.0.0.1:8080", ServerUrl));
		Application.dataPath = assets;
		Application.persistentDataPath = Path.Combine(root, "persistent");
	}

	/// <summary>Requests whose path holds this text are answered late.</summary>
	public static string Slow;

	static void Serve(HttpListener listener)
	{
		while (true)
		{
			var context = listener.GetContext();
			var path = Path.Combine(Server, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
			if (Slow != null && path.Contains(Slow)) Thread.Sleep(300);
			if (File.Exists(path))
			{
				var bytes = File.ReadAllBytes(path);
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			else context.Response.StatusCode = 404;
			context.Response.Close();
		}
	}

	public static string Persistent(string path) { return Path.Combine(Application.persistentDataPath, path); }

	public static string ServerFile(string path) { return Path.Combine(Server, path); }

	/// <summary>A fresh start: no scene, no downloaded data, no native calls, Android.</summary>
	public static void Reset()
	{
		Engine.Reset();
		Native.Calls.Clear();
		Application.platform = RuntimePlatform.Android;
		foreach (var entry in Directory.GetFileSystemEntries(Application.persistentDataPath))
		{
			if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
		}
	}

	public static void RunUntil(Func<bool> condition, int frames = 3000)
	{
		for (int i = 0; i < frames; i++)
		{
			Host.Step();
			if (condition()) return;
			Thread.Sleep(1);
		}
		throw new TimeoutException("condition not met; native calls: " + string.Join("; ", Native.Calls) + "; screen: " + string.Join("; ", GUI.Lines));
	}

	public static void Frames(int count) { for (int i = 0; i < count; i++) Host.Step(); }

	public static bool Called(string call) { return Native.Calls.Any(c => c.StartsWith(call)); }

	public static bool Showing(string text) { return GUI.Lines.Any(l => l.Contains(text)); }

	/// <summary>Waits for a dialog showing the text, then presses its button.</summary>
	public static void Answer(string text, string button)
	{
		RunUntil(() => Showing(text));
		GUI.Click(button);
		RunUntil(() => !Showing(text));
	}

	public static void Send(string json)
	{
		Host.Run(json);
		Host.Step();
	}

	/// <summary>Boots a fresh install to the 2D start: the terms notice is answered.</summary>
	public static void BootFresh()
	{
		Reset();
		Host.Start();
		Answer("ご利用規約", "OK");
		RunUntil(() => Called("init2D("));
	}

	/// <summary>Only the scene status (config, car status) on an object of its own.</summary>
	public static void BootStatus()
	{
		Reset();
		SceneStatus.Init(new GameObject("status"));
	}

	/// <summary>Boots with the sample car's contents installed, to the 3D start with its touch points.</summary>
	public static void BootInstalled()
	{
		if (!Directory.Exists(installed))
		{
			BootFresh();
			Answer("コンテンツをダウンロードします", "OK");
			RunUntil(() => Called("init("));
			Engine.Reset();
			Copy(Application.persistentDataPath, installed);
		}
		Reset();
		Copy(installed, Application.persistentDataPath);
		Host.Start();
		RunUntil(() => Called("init(") && TouchPointManager.Instance.touchPointInfo != null);
	}

	public static void ShowCar(string grade = "1", string parts = "\"body_std\",\"wheel_a\",\"spoiler\"", string color = "C7P")
	{
		Native.Calls.Clear();
		Send("{\"method\":\"ShowCar\",\"arg\":{\"gradeId\":\"" + grade + "\",\"eColorCd\":\"" + color + "\",\"iColorCd\":\"bbb\",\"ePartsIds\":[" + parts + "],\"iPartsIds\":[\"seat_std\",\"dashboard\"]}}");
		RunUntil(() => Called("ShowCarCompleteCallback"));
	}

	static void Copy(string from, string to)
	{
		foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			var target = Path.Combine(to, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target, true);
		}
	}
}
