/// <summary>
/// Plain data holder for a catalog id, a URL string and a float size.
/// </summary>
public class CatalogInfo
{
	public string catalogId;
    public string url;
    public float  sizeMB;
}
