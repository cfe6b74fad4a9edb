/*
 * Finds the themes of an ASP.NET application from the subfolders of App_Themes under its physical
 * path, and builds virtual paths to a theme's images. DoesThemeExist reads the folder list again
 * on each call through GetThemes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Daldalio.Adaxes.Web.Utils
{
	using Directory = System.IO.Directory;

	public static class ThemeUtils
	{
		#region Constants

		private const string themesDirName = "App_Themes";

		#endregion


		#region Public methods

		public static ICollection<string> GetThemes(string applicationPhysicalPath)
		{
			string themesDirPath = CreateThemesDirectoryPath(applicationPhysicalPath);
			if (!Directory.Exists(themesDirPath))
			{
				// A missing App_Themes folder gives an empty collection rather than an exception.
				return new string[0];
			}

			string[] directoryPaths = Directory.GetDirectories(themesDirPath);
			List<string> themes = new List<string>();
			foreach (string path in directoryPaths)
			{
				themes.Add(Path.GetFileName(path));
			}

			return themes;
		}

		public static bool DoesThemeExist(string theme, string applicationPhysicalPath)
		{
			ICollection<string> themes = GetThemes(applicationPhysicalPath);
			foreach (string availableTheme in themes)
			{
				// Theme names compare case-insensitively, so "blue" matches a folder named "Blue".
				if (StringComparer.OrdinalIgnoreCase.Equals(availableTheme, theme))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Neither argument is checked, so "Blue" and "logo.png" give
		/// "~/App_Themes/Blue/Images/logo.png", and a null theme just leaves an empty segment.
		/// </summary>
		public static string BuildVirtualPathForImage(string theme, string imageName)
		{
			StringBuilder urlBuilder = new StringBuilder();
			urlBuilder.Append("~/");
			urlBuilder.Append(themesDirName);
			urlBuilder.Append("/");
			urlBuilder.Append(theme);
			urlBuilder.Append("/Images/");
			urlBuilder.Append(imageName);

			return urlBuilder.ToString();
		}

		#endregion


		#region Private methods

		private static string CreateThemesDirectoryPath(string applicationPhysicalPath)
		{
			return Path.Combine(applicationPhysicalPath, themesDirName);
		}

		#endregion
	}
}
