/// <summary>
/// Reports DownloadContentsType.Faq; the two-argument constructor forwards car and generation to
/// the base class.
/// </summary>
public class FaqDownloadContents : BaseDownloadContents {
    public FaqDownloadContents() { }
    public FaqDownloadContents(string car, string generation) : base(car, generation) { }
    public override DownloadContentsType DownloadContentsType {
        get {
            return DownloadContentsType.Faq;
        }
    }
}
