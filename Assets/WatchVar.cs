/*
 * Typed view over WatchVarBase that casts the stored object value to T when read.
 */
using UnityEngine;

public class WatchVar<T> : WatchVarBase
{
	public WatchVar(string name):base(name)
	{
	}

	public WatchVar(string name,T val):base(name,val)
	{
	}

	public T Value
	{
		get
		{
			return (T)this._value;
		}
		set
		{
			this._value = value;
		}
	}
}
