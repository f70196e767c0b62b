/// <summary>
/// Reports DownloadContentsType.Model; the two-argument constructor forwards car and generation to
/// the base class.
/// </summary>
public class ModelDownloadContents : BaseDownloadContents {
    public ModelDownloadContents() { }
    public ModelDownloadContents(string car, string generation) : base(car, generation) { }
    public override DownloadContentsType DownloadContentsType {
        get {
            return DownloadContentsType.Model;
        }
    }
}
