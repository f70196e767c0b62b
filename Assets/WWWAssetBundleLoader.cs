/*
 * Loads an asset bundle through the base downloader: on success it takes the bundle from the
 * finished request, with a second path that builds it from the raw downloaded bytes.
 */
using UnityEngine;
using System.Collections;

public class WWWAssetBundleLoader : WWWLoader {
	
	public AssetBundle assetBundle{
		get;
		set;
	}

	/// <summary>
	/// 暗号化されたバンドルかどうか
	/// </summary>
	public bool Encrypted{
		get;
		set;
	}

	protected override IEnumerator OnSuccess ()
	{
		Encrypted = false;

		if (Encrypted) {
			yield return StartCoroutine (decryptAsset ());
		} else {
			this.assetBundle = www.assetBundle;
			yield return null;
		}
	}

	private IEnumerator decryptAsset()
	{
		byte[] bytes = this.WWW.bytes;

		yield return null;
		Debug.Log ("encrypt end");

		AssetBundleCreateRequest req = AssetBundle.CreateFromMemory (bytes);
		// Yielding the request waits for the bundle build to finish before its result is read.
		yield return req;
		Debug.Log ("AssetBundleCreateRequest end");
		assetBundle = req.assetBundle;
	}

}
