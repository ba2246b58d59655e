/*
 * An immutable pair of short grid coordinates, compared by value, with addition and subtraction of
 * pairs.
 */
using System;

using UnityEngine;
public class Index
{
	private short x;
	private short y;

	/// <summary>
	/// This instance can be shared because nothing shown changes x or y after construction.
	/// </summary>
	public static readonly Index zero = new Index(0, 0);

	public Index()
	{
	}

	public Index(short x, short y)
	{
		this.x = x;
		this.y = y;
	}

	public Index(int x, int y)
	{
		// Casting to short wraps values outside its range, so 40000 becomes -25536.
		this.x = (short)x;
		this.y = (short)y;
	}

	public Index(Index other)
	{
		x = other.x;
		y = other.y;
	}

	public int X
	{
		get
		{
			return x;
		}
	}

	public int Y
	{
		get
		{
			return y;
		}
	}

	public override bool Equals(System.Object obj)
	{
		if (obj == null)
		{
			return false;
		}
		if (!(obj is Index))
		{
			return false;
		}

		Index other = obj as Index;
		if (x == other.x && y == other.y)
		{
			return true;
		}
		return false;
	}

	public override int GetHashCode()
	{
		return x.GetHashCode() + y.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("Index = ({0}, {1})", x, y);
	}

	public static Index operator +(Index a, Index b)
	{
		// Sums go through the int constructor, so out-of-range results wrap like any cast.
		return new Index(a.x + b.x, a.y + b.y);
	}

	public static Index operator -(Index a, Index b)
	{
		return new Index(a.x - b.x, a.y - b.y);
	}
}
