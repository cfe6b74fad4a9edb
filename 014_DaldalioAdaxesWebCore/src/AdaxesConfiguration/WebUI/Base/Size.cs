/*
 * Immutable width and height pair with value equality and JSON constructor binding.
 */
using System;
using Newtonsoft.Json;


namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
public struct Size
{
	readonly int width;
	readonly int height;

	/// <summary>
	/// Newtonsoft.Json calls this constructor when deserializing, matching the JSON properties to
	/// the width and height parameters. It is needed because the fields are readonly and the
	/// properties have no setters.
	/// </summary>
	[JsonConstructor]
	public Size(int width, int height)
	{
		this.width = width;
		this.height = height;
	}

	public int Width { get { return width; } }
	public int Height { get { return height; } }

	public bool Equals(Size other)
	{
		return width == other.width && height == other.height;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		return obj is Size && Equals((Size)obj);
	}

	public override int GetHashCode()
	{
		// For example, Size(2, 3) gives 2 * 397 = 794, then 794 ^ 3 = 793. Equal sizes always hash
		// equally, and a large product wraps in the default unchecked context.
		return width * 397 ^ height;
	}

	public static bool operator ==(Size left, Size right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(Size left, Size right)
	{
		return !left.Equals(right);
	}
}
}
