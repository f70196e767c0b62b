/// <summary>
/// バージョン項目
/// </summary>
public class VersionItem
{
    /// <summary>
    /// Entries match between lists by this name.
    /// </summary>
    public string versionName;
    /// <summary>
    /// Size from the version JSON; zero when missing or unparsable.
    /// </summary>
    public long contentLength;
}
