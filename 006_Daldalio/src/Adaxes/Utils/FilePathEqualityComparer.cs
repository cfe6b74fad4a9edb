/*
 * Compares file paths case-insensitively after trimming trailing directory separators, so "dir\"
 * matches "dir". Two nulls are equal. The hash uses the same trimming so that it agrees with
 * Equals.
 */
namespace Daldalio.Adaxes.Utils;

public class FilePathEqualityComparer : IEqualityComparer<string>
{
	private static readonly FilePathEqualityComparer instance = new();

	private FilePathEqualityComparer() { }

	public bool Equals(string? x, string? y)
	{
		if (x is null)
		{
			return y is null;
		}

		if (y is null)
		{
			return x is null;
		}

		return StringComparer.OrdinalIgnoreCase.Equals(GetNormalizedPath(x), GetNormalizedPath(y));
	}

	public int GetHashCode(string obj)
	{
		return StringComparer.OrdinalIgnoreCase.GetHashCode(GetNormalizedPath(obj));
	}

	public static FilePathEqualityComparer Instance => instance;

	private static string GetNormalizedPath(string path)
	{
		return path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
	}
}
