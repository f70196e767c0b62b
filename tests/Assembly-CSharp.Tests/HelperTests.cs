using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The helpers the scripts offer to their callers.</summary>
public class HelperTests
{
	/// <summary>
	/// Steps only the outer enumerator: whatever it yields, including nested enumerators, is
	/// discarded and not run.
	/// </summary>
	static void Drain(IEnumerator routine) { while (routine.MoveNext()) { } }

	[Fact]
	public void FrameHelpersFollowTimeAndInput()
	{
		World.BootStatus();
		var counter = new FPSCounter();
		new GameObject("fps").AddComponent<DebugViewSample>().StartCoroutine(counter.Update());
		// Time.deltaTime is fixed at 1/60 in the stubs, so 70 frames cover more than one simulated
		// second and the counter should read 60 frames a second, checked to one decimal place.
		World.Frames(70);
		Assert.Equal(60f, counter.current, 1);

		// Mouse0 stays held from here on, so a click is new only in the first frame after it is
		// set; in the next frame CheckClick is false while GetKeyAny still sees the key held.
		Input.SetKey(KeyCode.Mouse0, true);
		World.Frames(1);
		Assert.True(InputUtil.CheckClick());
		World.Frames(1);
		Assert.False(InputUtil.CheckClick());
		Assert.True(InputUtil.GetKeyAny(KeyCode.LeftShift, KeyCode.Mouse0));

		var source = new GameObject("source").AddComponent<Camera>();
		source.transform.position = new Vector3(0, 0, -10);
		var viewport = new GameObject("viewport");
		viewport.AddComponent<Camera>();
		var ui = viewport.AddComponent<UIViewport>();
		ui.sourceCamera = source;
		ui.topLeft = new GameObject("topLeft").transform;
		ui.topLeft.position = new Vector3(-1, 1, 0);
		ui.bottomRight = new GameObject("bottomRight").transform;
		// The corners are symmetric about x = 0 in front of the source camera at z = -10, so the
		// fitted viewport rect must be centred horizontally and must straddle the vertical middle.
		ui.bottomRight.position = new Vector3(1, -2, 0);
		World.Frames(2);
		var rect = viewport.camera.rect;
		Assert.Equal(0.5f, rect.x + rect.width / 2, 3);
		Assert.True(rect.y < 0.5f && rect.y + rect.height > 0.5f);
		Assert.Equal(rect.height, viewport.camera.orthographicSize, 3);
	}

	[Fact]
	public void ArrayProgressAndTimeHelpers()
	{
		// Items of the second array that are absent from the first are kept with their duplicates:
		// "b" is dropped and both "c" remain.
		Assert.Equal(new[] { "c", "c" }, ArrayUtil.GetDifferentArray(new[] { "a", "b" }, new[] { "b", "c", "c" }));
		var other = new[] { "x" };
		// A null first array gives an equal array that is not the same instance as the second.
		var copy = ArrayUtil.GetDifferentStringArray(null, other);
		Assert.NotSame(other, copy);
		Assert.Equal(other, copy);
		Assert.Empty(ArrayUtil.GetDifferentStringArray(new[] { "x" }, other));

		var steps = new StepProgress(4);
		steps.NextStep();
		steps.CurrentStepProgress = 0.6f;
		// Four steps with one finished and 0.6 of the current one done: (1 + 0.6) / 4 = 0.4, shown
		// as "40%".
		Assert.Equal(0.4f, steps.Progress, 4);
		Assert.Equal("40%", steps.Message);
		// Assigning IsFinish, even false, puts Progress at 1.
		steps.IsFinish = false;
		Assert.Equal(1f, steps.Progress);
		// Zero steps gives "0%" rather than a division by zero.
		Assert.Equal("0%", new StepProgress(0).Message);

		var timer = new DebugTimeCounter { Prefix = ">" };
		timer.Add(1f);
		// One sample is not enough for a difference.
		Assert.Equal("> no time data", timer.ToString());
		timer.Add(1.5f);
		timer.Add(2.25f);
		// Samples at 1, 1.5 and 2.25 give a third-to-second gap of 2.25 - 1.5 = 0.75 and a total
		// of 2.25 - 1 = 1.25.
		Assert.Contains("> time3-2: 0.750", timer.ToString());
		Assert.Contains("> time(total): 1.250", timer.ToString());
	}

	[Fact]
	public void LoadersReadTheConfigAndBundles()
	{
		World.BootInstalled();
		Dictionary<string, object> config = null;
		// The loader answers through a callback over later frames, so the test waits for the
		// assignment.
		new ContentsManager.ConfigLoader().LoadConfig(loaded => config = loaded);
		World.RunUntil(() => config != null);
		Assert.Equal("1.0.0", config["appVersion"]);

		AssetBundle bundle = null;
		new ContentsManager.AssetsBundleLoader().Load("file://" + World.Persistent("samplecar/1/model/setting.assetbundle"), loaded => bundle = loaded, false);
		World.RunUntil(() => bundle != null);
		Assert.Equal("setting", bundle.mainAsset.name);

		var manager = new AssetBundleManager();
		Material[] materials = null;
		Drain(manager.LoadAllAsset<Material>("colormaterial", loaded => materials = loaded));
		Assert.Equal(new[] { "bc_C7P", "bc_W01" }, materials.Select(m => m.name));
		Assert.True(manager.IsFinish);
		manager.IsAsyncLoad = false;
		GameObject part = null;
		Drain(manager.LoadAsset<GameObject>("wheel_b", loaded => part = loaded));
		Assert.Equal("wheel_b", part.name);
		// Presetting a non-null object means the null check below proves the callback ran and was
		// handed null.
		part = new GameObject("not loaded");
		Drain(manager.LoadAsset<GameObject>("no_such_part", loaded => part = loaded));
		Assert.Null(part);
		Drain(manager.LoadCommonAsset(true));
		Assert.True(manager.IsFinish);
		// Text in place of a bundle makes both loaders hand null to their callbacks instead of
		// throwing.
		File.WriteAllText(World.Persistent("samplecar/1/model/broken.assetbundle"), "broken");
		Drain(manager.LoadAllAsset<Material>("broken", loaded => materials = loaded));
		Assert.Null(materials);
		part = new GameObject("not loaded");
		Drain(manager.LoadMainAsset<GameObject>("broken", loaded => part = loaded));
		Assert.Null(part);
	}
}
