/*
 * Checks the rules and error paths under the jobs one class at a time: version parsing and
 * diffing, app contents, car settings and status, path building, touch point filtering, part
 * change requests and download failures. Most facts build the class directly after
 * World.BootStatus or World.BootInstalled and feed it JSON. A few facts stage failures on the
 * shared server folder or on the persistent folder and restore them in a finally block, because
 * other facts read the same files. The request-cancelling fact steps coroutines by hand to force
 * one exact interleaving.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
	/// <summary>
	/// One car and generation, listing only app version 0.9.0, with contents version 7, one model
	/// item whose size is the string "12", and an empty faq list.
	/// </summary>
	const string VersionJson = "{\"version\":{\"Sample Car\":{\"1\":{\"appVer\":{\"0.9.0\":{\"contentsVersion\":\"7\",\"model\":[{\"version\":\"a\",\"size\":\"12\"}],\"faq\":[]}}}}}}";

	[Fact]
	public void VersionConfigFallsBackToAnotherAppVersionOnlyWhenAskedAndRoundTripsThroughTheLocalFile()
	{
		World.BootStatus();
		var config = new VersionConfig();
		// The app asks for 1.0.0, which is not listed: without fallback nothing is found, and with
		// fallback the single 0.9.0 entry is used.
		Assert.Empty(config.Parse(VersionJson, "1.0.0", false));
		var parsed = config.Parse(VersionJson, "1.0.0", true).Single();
		Assert.Equal("7", parsed.ContentsVersion);
		// The size string is read as the number 12, and the empty faq list leaves no faq key at
		// all.
		Assert.Equal(12, parsed.VersionItemList["model"][0].contentLength);
		Assert.False(parsed.VersionItemList.ContainsKey("faq"));
		// A top-level array is not a version object and gives null, not an empty list.
		Assert.Null(config.Parse("[1]", "1.0.0", true));
		var twoVersions = VersionJson.Replace("\"appVer\":{", "\"appVer\":{\"0.8.0\":{\"contentsVersion\":\"6\"},");
		// With 0.8.0 also listed, the fallback still yields only the 0.9.0 entry, contents version
		// 7.
		Assert.Equal("7", config.Parse(twoVersions, "1.0.0", true).Single().ContentsVersion);

		Assert.True(config.LoadVersion(VersionJson, "0.9.0", false));
		config.SetVersion(DownloadContentsType.Faq, new List<VersionItem> { new VersionItem { versionName = "f", contentLength = 5 } });
		// The faq list set here must survive a save and a load into a fresh instance along with
		// the model list parsed above.
		Assert.True(config.SaveToLocalFile(true));
		var loaded = new VersionConfig();
		Assert.True(loaded.loadVersionFromFile("Sample Car", "1", "1.0.0"));
		Assert.Equal("7", loaded.ContentsVersion);
		Assert.Equal(5, loaded.FaqVersionList.Single().contentLength);
		Assert.Equal("a", loaded.ModelVersionList.Single().versionName);
	}

	[Fact]
	public void TheWebVersionComesFromItsBackupWhenTheServerFails()
	{
		World.BootInstalled();
		var version = World.ServerFile("appcontents/1.0.0/version");
		// With the version file gone, the boot must take the contents version "1" from the saved
		// backup; the finally block restores the file.
		File.Move(version, version + ".away");
		try
		{
			Engine.Reset();
			Native.Calls.Clear();
			Host.Start();
			World.RunUntil(() => World.Called("init("));
			Assert.Equal("1", SceneStatus.Instance.webVersionConfig.ContentsVersion);
		}
		finally { File.Move(version + ".away", version); }
	}

	static List<VersionItem> Versions(params string[] names)
	{
		return names.Select(n => new VersionItem { versionName = n }).ToList();
	}

	[Fact]
	public void GetDifferentVersionKeepsTheTargetsNewNames()
	{
		// Only target names missing from the base are returned; a null base returns the whole
		// target, and a null target returns an empty list.
		Assert.Equal(new[] { "c" }, VersionConfig.GetDifferentVersion(Versions("a", "b"), Versions("b", "c")).Select(v => v.versionName));
		Assert.Equal(new[] { "b" }, VersionConfig.GetDifferentVersion(null, Versions("b")).Select(v => v.versionName));
		Assert.Empty(VersionConfig.GetDifferentVersion(Versions("a"), null));
	}

	[Fact]
	public void AppContentsDiffersByNameAndVersionAndUpdatesInPlaceOrAdds()
	{
		World.BootStatus();
		var manager = new AppContentsManager();
		// The second array element is a string, not an object, so it is skipped and one item
		// remains; extractZip is read as true.
		var local = manager.ParseJSONString("{\"appcontents\":[{\"name\":\"term\",\"version\":\"1\",\"fileName\":\"t1.zip\",\"extractZip\":true},\"skipped\"]}");
		var server = manager.ParseJSONString("{\"appcontents\":[{\"name\":\"term\",\"version\":\"2\",\"fileName\":\"t2.zip\"},{\"name\":\"howtouse\",\"version\":\"1\",\"fileName\":\"h1.zip\"}]}");
		Assert.Single(local.itemList);
		Assert.True(local.itemList[0].extractZip);
		// term differs by version, and howtouse is missing locally, so both count as different.
		Assert.Equal(new[] { "term", "howtouse" }, local.GetDiffVersion(server).Select(i => i.name));

		// term is replaced in place and howtouse is added, after which nothing differs.
		foreach (var item in server.itemList) local.UpdateAppContentsItem(item);
		Assert.Empty(local.GetDiffVersion(server));
		Assert.Equal("t2.zip", local.GetContentsItem(AppContents.ContentsType.TERM).fileName);
		// The server's term item has no extractZip, so the replaced item reads false.
		Assert.False(local.GetContentsItem(AppContents.ContentsType.TERM).extractZip);
		// Serializing ToList and parsing it again must keep the added item.
		Assert.Equal("h1.zip", manager.ParseJSONString(Json.Serialize(new Dictionary<string, object> { { "appcontents", local.ToList() } })).GetContentsItem("howtouse").fileName);
	}

	[Fact]
	public void CarSettingNeedsGradeAndBothColorsAndDropsEmptyParts()
	{
		World.BootStatus();
		// Empty part ids are dropped, and with no interior part list iParts stays null.
		var setting = CarSetting.Parse(Json.Deserialize("{\"gradeId\":\"2\",\"eColorCd\":\"C7P\",\"iColorCd\":\"x\",\"ePartsIds\":[\"a\",\"\",\"b\"]}") as Dictionary<string, object>);
		Assert.Equal(new[] { "a", "b" }, setting.eParts);
		Assert.Null(setting.iParts);
		// Without an interior colour the setting is rejected; the next line shows the same for a
		// missing grade.
		Assert.Null(CarSetting.Parse(Json.Deserialize("{\"gradeId\":\"2\",\"eColorCd\":\"C7P\"}") as Dictionary<string, object>));
		Assert.Null(CarSetting.Parse(Json.Deserialize("{\"eColorCd\":\"C7P\",\"iColorCd\":\"x\"}") as Dictionary<string, object>));
		// A valid setting without exterior parts gets an empty list, not null.
		Assert.Empty(CarSetting.Parse(Json.Deserialize("{\"gradeId\":\"2\",\"eColorCd\":\"C\",\"iColorCd\":\"x\"}") as Dictionary<string, object>).eParts);
	}

	[Fact]
	public void CarStatusUpgradesAnOldFileAndKeepsItsStateOnABadOne()
	{
		World.BootStatus();
		// An older status file without contentsVersion or carRootPath loads and is written back
		// with both: "" and "/carone/2" for "Car One" generation 2.
		File.WriteAllText(ResourceUtil.GetCarStatusPath(), "{\"car\":\"Car One\",\"generation\":\"2\",\"approved\":true}");
		var status = new CarStatus();
		Assert.True(status.Load());
		Assert.Equal("", status.ContentsVersion);
		Assert.True(status.Approved);
		var saved = Json.Deserialize(File.ReadAllText(ResourceUtil.GetCarStatusPath())) as Dictionary<string, object>;
		Assert.Equal("/carone/2", saved["carRootPath"]);
		Assert.Equal("", saved["contentsVersion"]);

		File.WriteAllText(ResourceUtil.GetCarStatusPath(), "not json");
		// Unreadable JSON makes Load return false and leaves the values from the previous load in
		// place.
		Assert.False(status.Load());
		Assert.Equal("Car One", status.Car);
	}

	[Fact]
	public void ResourceUtilJoinsUrlsAndNamesZipsByType()
	{
		World.BootStatus();
		// Duplicate slashes at each join are removed, while the first part's leading slash and the
		// last part's trailing slash are kept.
		Assert.Equal("a/b/c", ResourceUtil.URLConcat("a/", "/b/", "/c"));
		Assert.Equal("/data/x/dir/", ResourceUtil.URLConcat("/data/x", "dir/"));
		// An empty middle part still adds its own separator, giving a double slash.
		Assert.Equal("a//b", ResourceUtil.URLConcat("a", "", "b"));
		Assert.Null(ResourceUtil.URLConcat());
		Assert.Equal(World.ServerUrl + "/samplecar/1/model/Android/model_3.zip", ResourceUtil.GetServerContentsZipURL(DownloadContentsType.Model, "Sample Car", "1", "3"));
		Assert.Equal(World.ServerUrl + "/samplecar/1/emanual/emanual_3.zip", ResourceUtil.GetServerContentsZipURL(DownloadContentsType.Emanual, "Sample Car", "1", "3"));
		Assert.Equal(World.Persistent("temp/faq_3.zip"), ResourceUtil.GetLocalContentsZipPath(DownloadContentsType.Faq, "3"));
		// The e-manual root path is returned ending in an asterisk, as it stands.
		Assert.Equal(World.Persistent("samplecar/1/contents/e_manual_cnt*"), ResourceUtil.GetLocalContentsRootPath(DownloadContentsType.Emanual, "Sample Car", "1"));
		// A type value outside the enum gives null instead of throwing.
		Assert.Null(ResourceUtil.GetServerContentsZipURL((DownloadContentsType)9, "Sample Car", "1", "3"));
	}

	[Fact]
	public void TouchPointsAreFilteredByGradeEmanualAndSide()
	{
		World.BootStatus();
		var info = new TouchPointInfo();
		// Uses the touch point file from the sample content source that the fake server serves.
		Assert.True(info.Parse(File.ReadAllText(Path.Combine(World.Repo, "stubs/content/source/samplecar/1/contents/contents_1.zip/contents/root/jsonData/touchpoint.json"))));
		System.Func<List<TouchPointPosition>, string> ids = list => string.Join(";", list.Select(p => string.Join(",", p.pointIdList)));
		// Grade 1 alone gives p1; the second argument true adds e1; grade 2 gives p2; -1 gives
		// every grade's points; the third argument false switches to p3.
		Assert.Equal("p1", ids(info.FindVisiblePoint(1, false, true)));
		Assert.Equal("p1;e1", ids(info.FindVisiblePoint(1, true, true)));
		Assert.Equal("p2", ids(info.FindVisiblePoint(2, false, true)));
		Assert.Equal("p1;p2", ids(info.FindVisiblePoint(-1, false, true)));
		Assert.Equal("p3", ids(info.FindVisiblePoint(2, false, false)));
		// An empty exterior point list counts as a failed parse.
		Assert.False(new TouchPointInfo().Parse("{\"touchpoint\":{\"exteriorPointInfo\":[]}}"));
	}

	static CarSetting Setting(string part)
	{
		// A grade 1 setting with both colours and a single exterior part.
		return CarSetting.Parse(Json.Deserialize("{\"gradeId\":\"1\",\"eColorCd\":\"C7P\",\"iColorCd\":\"x\",\"ePartsIds\":[\"" + part + "\"]}") as Dictionary<string, object>);
	}

	[Fact]
	public void ANewerChangePartsRequestCancelsTheWaitingOne()
	{
		World.BootInstalled();
		var manager = new CarManager();
		manager.InitCar(new GameObject("cars").transform);
		var owner = SceneMain.Instance;
		// Three requests one frame apart: the spoiler request is still waiting when the wheel_b
		// request replaces it, so spoiler is never selected.
		foreach (var part in new[] { "wheel_a", "spoiler", "wheel_b" })
		{
			owner.StartCoroutine(manager.ChangeParts(Setting(part), true, new DefaultProgress()));
			World.Frames(1);
		}
		bool sawSpoiler = false;
		World.RunUntil(() => { sawSpoiler |= manager.SelectedModel.ContainsKey("spoiler"); return manager.SelectedModel.ContainsKey("wheel_b"); });
		Assert.False(sawSpoiler);
		Assert.Equal(new[] { "wheel_b" }, manager.SelectedModel.Keys);

		// A request that comes after the worker hands over, before the waiter takes over, replaces the waiter.
		manager = new CarManager();
		manager.InitCar(new GameObject("cars").transform);
		// Each MoveNext here is one step taken by hand, with no frames, so the order of the steps
		// is exact.
		var worker = manager.ChangeParts(Setting("wheel_a"), true, null);
		worker.MoveNext();
		var waiter = manager.ChangeParts(Setting("spoiler"), true, null);
		waiter.MoveNext();
		while (worker.MoveNext()) { }
		var newest = manager.ChangeParts(Setting("wheel_a"), true, null);
		newest.MoveNext();
		while (waiter.MoveNext()) { }
		// Bounded at 100 steps so a request that never ends fails the assert rather than hanging
		// the test.
		for (int i = 0; i < 100 && newest.MoveNext(); i++) { }
		Assert.Equal(new[] { "wheel_a" }, manager.SelectedModel.Keys);
	}

	[Fact]
	public void ShowCarCompletesPastBrokenAndMissingModelFiles()
	{
		World.BootInstalled();
		// A missing colour bundle and two broken bundles must not stop ShowCar from completing,
		// and the spoiler part is still placed.
		File.Delete(World.Persistent("samplecar/1/model/colormaterial.assetbundle"));
		File.WriteAllText(World.Persistent("samplecar/1/model/base_ext.assetbundle"), "broken");
		File.WriteAllText(World.Persistent("samplecar/1/model/spoiler.assetbundle"), "broken");
		World.ShowCar();
		Assert.Contains("spoiler", GameObject.FindGameObjectsWithTag("Option").Select(g => g.name));
	}

	[Fact]
	public void AFailedAppContentsDownloadIsNotRecordedAndIsTriedAgain()
	{
		var json = World.ServerFile("appcontents/1.0.0/appcontents.json");
		var zip = World.ServerFile("appcontents/1.0.0/howtouse/howtouse_1.zip");
		var text = File.ReadAllText(json);
		// The server's app contents list is edited so howtouse is saved without extraction, and
		// its zip is moved away so the download fails.
		File.WriteAllText(json, text.Replace("\"howtouse_1.zip\", \"extractZip\": true", "\"howtouse_1.zip\", \"extractZip\": false"));
		File.Move(zip, zip + ".away");
		try
		{
			World.Reset();
			Host.Start();
			World.Answer("ご利用規約", "OK");
			World.RunUntil(() => World.Showing("通信エラー"));
			// While the download has failed, the how-to version must not be recorded.
			Assert.NotEqual("1", SceneStatus.Instance.CarStatus.HowToVersion);
			File.Move(zip + ".away", zip);
			// With the zip back, accepting the error dialog retries and the version is recorded;
			// the finally block restores both server files even if the retry fails.
			World.Answer("通信エラー", "OK");
			World.RunUntil(() => World.Called("init2D("));
			Assert.Equal("1", SceneStatus.Instance.CarStatus.HowToVersion);
		}
		finally
		{
			File.WriteAllText(json, text);
			if (File.Exists(zip + ".away")) File.Move(zip + ".away", zip);
		}
	}

	[Fact]
	public void DownloadListsLeaveOutInstalledAndAlreadyDownloadedVersions()
	{
		World.BootInstalled();
		var faq = new FaqDownloadContents();
		var model = new ModelDownloadContents();
		// A freshly installed car has no model version left to download, but one faq version is
		// pending.
		Assert.Empty(model.GetDownloadVersion());
		var pending = faq.GetDownloadVersion().Single();
		Assert.False(faq.isDownloadedVersion(pending));
		Directory.CreateDirectory(World.Persistent("temp"));
		// A temp zip exactly contentLength bytes long counts as downloaded; one byte more puts it
		// back on the list.
		File.WriteAllBytes(faq.GetLocalContentsZipPath(pending), new byte[pending.contentLength]);
		Assert.True(faq.isDownloadedVersion(pending));
		Assert.Empty(faq.GetYetDownloadList());
		File.WriteAllBytes(faq.GetLocalContentsZipPath(pending), new byte[pending.contentLength + 1]);
		Assert.Single(faq.GetYetDownloadList());

		Directory.Delete(World.Persistent("samplecar/1/model"), true);
		// With the model folder deleted, verification puts the model version back in the list and
		// the model no longer counts as installed.
		model.VerifyDownloadVersion();
		Assert.Single(model.GetDownloadVersion());
		Assert.False(model.IsInstalled());

		Directory.Delete(World.Persistent("samplecar/1/contents"), true);
		Assert.False(new EmanualDownloadContents().IsInstalled());
	}

	/// <summary>
	/// Cancels the retry in the failure dialog named by the caller; the native side is told
	/// "cansel" with false, as spelled.
	/// </summary>
	static void FailFaqDownload(string dialog)
	{
		World.Send("{\"method\":\"DownloadFaq\"}");
		World.Answer("FAQ", "OK");
		World.Answer(dialog, "Cancel");
		World.Answer("TOP画面より再度ダウンロードをお試しください。", "OK");
		World.RunUntil(() => World.Called("DownloadCompleteCallback"));
		Assert.Contains("DownloadCompleteCallback(Faq, cansel, False)", Native.Calls);
	}

	[Fact]
	public void AMissingOrWrongSizedZipAsksToRetryAndOnCancelTellsTheNativeSide()
	{
		var zip = World.ServerFile("samplecar/1/faq/faq_1.zip");
		World.BootInstalled();
		File.Move(zip, zip + ".away");
		// A missing server zip fails the download itself.
		try { FailFaqDownload("データのダウンロードに失敗しました。"); }
		finally { File.Move(zip + ".away", zip); }

		World.BootInstalled();
		var bytes = File.ReadAllBytes(zip);
		// One extra byte makes the zip fail at extraction instead, and no faq folder is left
		// behind.
		File.WriteAllBytes(zip, bytes.Concat(new byte[1]).ToArray());
		try { FailFaqDownload("データの展開に失敗しました。"); }
		finally { File.WriteAllBytes(zip, bytes); }
		Assert.False(Directory.Exists(World.Persistent("samplecar/1/contents/faq_cnt")));
	}

	[Fact]
	public void ADownloadLargerThanTheFreeStorageIsRefused()
	{
		World.BootInstalled();
		// 1 << 55 bytes is 36,028,797,018,963,968, more than any free storage, so the size check
		// refuses the download before it starts.
		SceneStatus.Instance.webVersionConfig.GetVersion("faq", "Sample Car", "1")[0].contentLength = 1L << 55;
		World.Send("{\"method\":\"DownloadFaq\"}");
		World.Answer("ストレージの空き領域がありません", "OK");
		World.RunUntil(() => World.Called("DownloadCompleteCallback"));
		Assert.Contains("DownloadCompleteCallback(Faq, cansel, False)", Native.Calls);
	}
}
