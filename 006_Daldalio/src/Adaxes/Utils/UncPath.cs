using System;
using System.Text;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Represents an UNC path.
	/// </summary>
	internal class UncPath
	{
		#region Constants
		private const string prefix = "\\\\";
		private const char separator = '\\';
		#endregion

		#region Fields
		private readonly string serverName;
		private readonly string shareName;
		private readonly string? path;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of the UncPath class.
		/// </summary>
		/// <param name="serverName">The computer name of the server.</param>
		/// <param name="shareName">The sharename.</param>
		/// <param name="path">The path to the remote file, relative to the root of the share.</param>
		public UncPath(string serverName, string shareName, string? path)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(serverName, nameof(serverName));
			ExceptionHelper.ThrowIfNullOrEmpty(shareName, nameof(shareName));

			this.serverName = serverName;
			this.shareName = shareName;
			if (path != null)
			{
				// Leading and trailing backslashes are stripped, so "\dir\" and "dir" give the
				// same path.
				this.path = path.Trim('\\');
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns a string that represents the UncPath object in UNC format.
		/// </summary>
		/// <returns>
		/// A string that represents the UncPath object in UNC format.
		/// </returns>
		public override string ToString()
		{
			StringBuilder buffer = new();

			buffer.Append(prefix);
			buffer.Append(serverName);
			buffer.Append(separator);
			buffer.Append(shareName);
			if (!string.IsNullOrEmpty(path))
			{
				buffer.Append(separator);
				buffer.Append(path);
			}

			return buffer.ToString();
		}

		/// <summary>
		/// Determines whether the specified System.Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current Object.</param>
		/// <returns>
		/// true if the specified System.Object is equal to the current Object, otherwise false.
		/// </returns>
		public override bool Equals(object? obj)
		{
			if (obj is null)
			{
				return false;
			}
			if (this == obj)
			{
				return true;
			}

			UncPath? other = obj as UncPath;
			if (other is null)
			{
				return false;
			}

			// Every part is compared without case, in line with Windows server and share names.
			return StringComparer.OrdinalIgnoreCase.Equals(this.serverName, other.serverName)
				&& StringComparer.OrdinalIgnoreCase.Equals(this.shareName, other.shareName)
				&& StringComparer.OrdinalIgnoreCase.Equals(this.path, other.path);
		}

		/// <summary>
		/// Returns the hash code generated for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for the current Object.
		/// </returns>
		public override int GetHashCode()
		{
			// The path is left out of the hash when it is null or empty, so the root of a share
			// hashes the same whether its path is null or "".
			int result = -39943617
				^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.serverName)
				^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.shareName);
			if (!string.IsNullOrEmpty(path))
			{
				result ^= StringComparer.OrdinalIgnoreCase.GetHashCode(this.path);
			}

			return result;
		}

		/// <summary>
		/// Returns true if it is the root of the share, false otherwise.
		/// </summary>
		public bool IsRoot
		{
			get { return string.IsNullOrEmpty(this.path); }
		}

		/// <summary>
		/// Gets the server name.
		/// </summary>
		public string ServerName
		{
			get { return this.serverName; }
		}

		/// <summary>
		/// Gets the sharename.
		/// </summary>
		public string ShareName
		{
			get { return this.shareName; }
		}

		/// <summary>
		/// Gets the path.
		/// </summary>
		public string? Path
		{
			get { return this.path; }
		}
		#endregion

		#region Static methods
		/// <summary>
		/// Returns true if the specified string is an UNC path, false otherwise.
		/// </summary>
		/// <param name="str">The string to check.</param>
		/// <param name="validatePath">If true, also checks if it is a valid path</param>
		/// <returns>True if specified path is UNC path or false otherwise.</returns>
		public static bool IsUncPath(string? str, bool validatePath = false)
		{
			if (string.IsNullOrEmpty(str))
			{
				return false;
			}

			// Without validation, any string that starts with two backslashes passes, even one
			// with no share name.
			if (validatePath)
			{
				UncPath? uncPath;
				return TryParse(str, out uncPath);
			}
			else
			{
				return str.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// Converts the specified UNC path string to UncPath object.
		/// </summary>
		/// <param name="str">The path to convert.</param>
		/// <param name="uncPath">When this method returns, contains the object instance for the specified UNC path string, if the conversion succeeded, or null if the conversion failed. The conversion fails if the path parameter is null, or is not a valid UNC path. This parameter is passed uninitialized.</param>
		/// <returns>True if the path parameter was converted successfully, otherwise false.</returns>
		public static bool TryParse(string? str, out UncPath? uncPath)
		{
			uncPath = null;
			if (string.IsNullOrEmpty(str))
			{
				return false;
			}

			// Trailing separators are dropped first, so "\\srv\share\" parses as the root of the
			// share.
			str = str.TrimEnd(separator);
			if (!str.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			str = str[prefix.Length..];

			// Splits into at most 3 parts, so the rest of the path keeps its inner backslashes:
			// "\\srv\share\a\b" gives path "a\b".
			string[] strings = str.Split([separator], 3);
			if (strings.Length >= 2)
			{
				string? serverName = strings[0];
				string? shareName = strings[1];
				string? path = null;
				if (strings.Length > 2)
				{
					path = strings[2];
				}

				// Rejects inputs like "\\\share" or "\\srv\\x" that leave the server or share
				// empty.
				if (string.IsNullOrEmpty(serverName) || string.IsNullOrEmpty(shareName))
				{
					return false;
				}

				uncPath = new UncPath(serverName, shareName, path);
				return true;
			}

			return false;
		}
		#endregion
	}
}
