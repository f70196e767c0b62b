/*
 * Computes one-sided array differences: each method walks the second array and keeps, in order,
 * the elements with no match in the first, so the result is never null and duplicates in the
 * second array stay duplicated.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrayUtil{

	/// <summary>
	/// 配列比較の詳細比較を行います。
	/// T を比較し、other内のsrcにない要素を返却します
	/// </summary>
	/// <returns>The different array.</returns>
	/// <param name="src">Source.</param>
	/// <param name="other">Other.</param>
	public static T[] GetDifferentArray<T>( T[] src , T[] other )
	{
		// With no second array nothing can differ, so an empty array is returned whatever the
		// first array holds.
		if (other == null || other.Length == 0) {
			return new T[0];
		}

		List<T> diffList = new List<T> ();
		foreach(var otherValue in other)
		{
			bool hit = false;
			if(src != null){
				foreach(var srcValue in src)
				{
					// Matching uses Equals; with src {a,b} and other {b,c,c} the result is {c,c}.
					if( srcValue.Equals(otherValue) )
					{
						hit = true;
						break;
					}
				}
			}
			if( !hit )
			{
				diffList.Add(otherValue);
			}
		}
		
		return diffList.ToArray ();
	}

	/// <summary>
	/// 配列比較の詳細比較を行います。
	/// string に特化
	/// otherStrarry内のstrarryにない要素を返却します
	/// </summary>
	/// <returns>The different array.</returns>
	/// <param name="strarry">Source.</param>
	/// <param name="otherStrarry">Other.</param>
	public static string[] GetDifferentStringArray( string[] strarry , string[] otherStrarry )
	{
		if (otherStrarry == null || otherStrarry.Length == 0) {
			return new string[0];
		}

		// An empty first array matches nothing, so a copy of the whole second array is returned
		// instead of the caller's own array.
		if (strarry == null || strarry.Length == 0) {
			strarry = new string[otherStrarry.Length];
			System.Array.Copy(otherStrarry, strarry,strarry.Length);
			return strarry;
		}

		List<string> diffList = new List<string> ();
		foreach(var otherStr in otherStrarry)
		{
			bool hit = false;
			foreach(var str in strarry)
			{
				if( str == otherStr )
				{
					hit = true;
					break;
				}
			}
			if( !hit )
			{
				diffList.Add(otherStr);
			}
		}
		
		return diffList.ToArray ();
	}
}
