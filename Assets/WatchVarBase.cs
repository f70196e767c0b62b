/// <summary>
/// 名前付きの監視変数
/// </summary>
public class WatchVarBase
{
	public string name;

	/// <summary>
	/// Kept for subclasses; the one-argument constructor leaves it null.
	/// </summary>
	protected object _value;

	public WatchVarBase(string name)
	{
		this.name = name;
	}

	public WatchVarBase(string name, object value)
	{
		this.name = name;
		this._value = value;
	}
}
