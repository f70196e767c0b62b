/// <summary>
/// Reports DownloadContentsType.Contents; the two-argument constructor forwards car and generation
/// to the base class unchanged.
/// </summary>
public class CarContentsDownloadContents : BaseDownloadContents {
    public CarContentsDownloadContents() { }
    public CarContentsDownloadContents(string car, string generation) : base(car, generation) { }
    public override DownloadContentsType DownloadContentsType {
        get {
            return DownloadContentsType.Contents;
        }
    }
}
