/*
 * Tracks one downloadable content type for one car and generation. Each subclass names a
 * DownloadContentsType, and the shared methods turn it into local folder, zip and server paths
 * through ResourceUtil. The same type gives the key under which SceneStatus.Instance keeps the
 * local and web version lists. VerifyDownloadVersion blanks the local list when the content folder
 * is gone, so a later GetDownloadVersion reports every web version again. GetYetDownloadList then
 * drops the versions whose zip is already complete on disk.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// ダウンロードコンテンツ種別ごとの共通処理（バージョン比較・ZIPの場所）
/// </summary>
public abstract class BaseDownloadContents {
    public string targetCarName { get; set; }
    public string targetGenerationName { get; set; }

    /// <summary>
    /// The current car and generation of CarStatus.
    /// </summary>
    public BaseDownloadContents()
        : this(SceneStatus.Instance.CarStatus.Car, SceneStatus.Instance.CarStatus.Generation) { }

    public BaseDownloadContents(string car, string generation) {
        targetCarName = car;
        targetGenerationName = generation;
    }

    public abstract DownloadContentsType DownloadContentsType { get; }

    string VersionKey {
        get { return VersionConfig.DownloadTypeToString(DownloadContentsType); }
    }

    public string GetLocalContentsPath(string car, string generation) {
        return ResourceUtil.GetLocalContentsRootPath(DownloadContentsType, car, generation);
    }

    /// <summary>
    /// A folder that exists counts as installed even if it is empty; subclasses may override this
    /// test.
    /// </summary>
    public virtual bool HasLocalContents() {
        return Directory.Exists(GetLocalContentsPath(targetCarName, targetGenerationName));
    }

    public bool IsInstalled() {
        return HasLocalContents();
    }

    /// <summary>
    /// ローカルにコンテンツがなければ、ローカルのバージョンを空にする
    /// </summary>
    public void VerifyDownloadVersion() {
        if (!HasLocalContents()) {
            // Only the entry for this car and generation is reset, and it becomes an empty list
            // rather than null.
            SceneStatus.Instance.localVersionConfig.SetVersion(VersionKey, new List<VersionItem>(), targetCarName, targetGenerationName);
        }
    }

    /// <summary>
    /// Web versions that the local version list lacks; never null.
    /// </summary>
    public List<VersionItem> GetDownloadVersion() {
        return VersionConfig.GetDifferentVersion(
            SceneStatus.Instance.localVersionConfig.GetVersion(VersionKey, targetCarName, targetGenerationName),
            SceneStatus.Instance.webVersionConfig.GetVersion(VersionKey, targetCarName, targetGenerationName));
    }

    /// <summary>
    /// The zip in the temp folder has the size that the version file gives.
    /// </summary>
    public bool isDownloadedVersion(VersionItem item) {
        long length = ResourceUtil.LocalContentsZipLength(DownloadContentsType, item.versionName);
        // A length of zero never counts as downloaded. For example, 1200 bytes on disk against a
        // contentLength of 1500 is a partial zip, so the version is fetched again.
        return length > 0 && length == item.contentLength;
    }

    public List<VersionItem> GetYetDownloadList() {
        return GetDownloadVersion().FindAll(item => !isDownloadedVersion(item));
    }

    public string GetServerContentsZipURL(VersionItem item, string car, string generation) {
        return ResourceUtil.GetServerContentsZipURL(DownloadContentsType, car, generation, item.versionName);
    }

    /// <summary>
    /// Only the type and the version name are passed on; car and generation play no part in this
    /// path.
    /// </summary>
    public string GetLocalContentsZipPath(VersionItem item) {
        return ResourceUtil.GetLocalContentsZipPath(DownloadContentsType, item.versionName);
    }

    public void RemoveLocalZipAll(List<VersionItem> list) {
        foreach (VersionItem item in list) {
            string path = GetLocalContentsZipPath(item);
            if (File.Exists(path)) {
                File.Delete(path);
            }
        }
    }
}
