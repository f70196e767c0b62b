/*
 * Download contents of the Emanual type that replace the local presence check: the local contents
 * path is split into a parent directory and a final name, and contents count as present when that
 * directory holds a matching subdirectory.
 */
using System.IO;

public class EmanualDownloadContents : BaseDownloadContents {
    public EmanualDownloadContents() { }
    public EmanualDownloadContents(string car, string generation) : base(car, generation) { }
    public override DownloadContentsType DownloadContentsType {
        get {
            return DownloadContentsType.Emanual;
        }
    }

    public override bool HasLocalContents() {
        string filePath = GetLocalContentsPath(targetCarName, targetGenerationName);
        DebugView.Info(string.Format("dirPath: {0}", Path.GetDirectoryName(filePath)));
        DebugView.Info(string.Format("targetPattern: {0}", Path.GetFileName(filePath)));

        string dirPath = Path.GetDirectoryName(filePath);
        // The final name serves as a GetDirectories search pattern, so any wildcards in it can
        // match several subdirectory names.
        string targetPattern = Path.GetFileName(filePath);

        // Directory.GetDirectories rejects an empty or missing path, so return early instead.
        if (string.IsNullOrEmpty(dirPath) || string.IsNullOrEmpty(targetPattern) || !Directory.Exists(dirPath))
            return false;

        string[] targetDirs = Directory.GetDirectories(dirPath, targetPattern);
        DebugView.Info(string.Format("dir cnt: {0}", targetDirs.Length));
        // One match is enough to report true; zero matches give false.
        if (targetDirs.Length > 0) {
            return true;
        } else
            return false;
    }
}
