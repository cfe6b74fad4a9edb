using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Utils;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Globalization;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web
{
	namespace Favorites
	{
		/// <summary>
		/// Class contains utility methods for favorites functionality.
		/// </summary>
		static class FavoritesUtils
		{
			/// <summary>
			/// Converts path to favorites container from list of parts a string.
			/// </summary>
			/// <param name="path">Container path in the form of list of strings.</param>
			public static string ConvertContainerPathToString(IList<string> path)
			{
				if (path == null)
				{
					throw new ArgumentNullException("path");
				}

				// Copied into an array because StringArrayConverter works on string[], not on
				// IList.
				string[] strPath = new string[path.Count];
				path.CopyTo(strPath, 0);

				StringArrayConverter converter = new StringArrayConverter();

				return (string)converter.ConvertTo(strPath, typeof(string));
			}

			/// <summary>
			/// Converts path to favorites container from string to list of parts.
			/// </summary>
			/// <param name="str">Container path in string representation.</param>
			public static IList<string> ConvertStringToContainerPath(string str)
			{
				if (str == null)
				{
					throw new ArgumentNullException("str");
				}

				StringArrayConverter converter = new StringArrayConverter();

				// Returns the array typed as IList; a fixed-size array throws if a caller tries to
				// add to it.
				return (string[])converter.ConvertFrom(str);
			}

			/// <summary>
			/// Creates URL for favorites page.
			/// </summary>
			public static string CreateUrlForContainerPath(IList<string> containerPath)
			{

                // The root folder, given as null or an empty path, gets a URL without a path
                // parameter, which Load reads as the root.
                if (containerPath == null || containerPath.Count == 0)
				{
					return "~/Favorites.aspx";
				}
				return UrlBuilder.BuildUrl(
			        "~/Favorites.aspx",
			        "path", ConvertContainerPathToString(containerPath));
			}

			/// <summary>
			/// Find container object on adsi object by path.
			/// </summary>
			/// <param name="rootContainer">Root container.</param>
			/// <param name="path">Name represents path to needed container.</param>
			/// <returns>Returns null if fail.</returns>
			public static IAdmFavoriteObjectContainer FindContainer(IAdmFavoriteObjectContainer rootContainer, IList<string> path)
			{
				if (rootContainer == null)
				{
					throw new ArgumentNullException("rootContainer");
				}

				if (path == null)
				{
					throw new ArgumentNullException("path");
				}

				IAdmFavoriteObjectContainer currentContainer = rootContainer;

				// Each path part is looked up by name one level down; the first name not found
				// makes the whole lookup return null. An empty path returns the root itself.
				foreach (string part in path)
				{
					try
					{
						currentContainer = currentContainer.ChildContainers.GetItem(part);
					}
					catch (KeyNotFoundException)
					{
						return null;
					}
				}

				return currentContainer;
			}

			/// <summary>
			/// Finds an object in the specified container.
			/// </summary>
			/// <param name="parentContainer">The parent container.</param>
			/// <param name="objectGuid">A value indicating object ID.</param>
			/// <param name="index">The index of object in parent container.</param>
			public static IAdmFavoriteObject FindChildObject(IAdmFavoriteObjectContainer parentContainer, byte[] objectGuid, out int index)
			{
				// Returns the first object whose Id bytes match; index is set to -1 when there is
				// none, so callers must check for null before using it.
				for (int i = 0; i < parentContainer.Objects.Count; i++)
				{
					IAdmFavoriteObject adsiObject = parentContainer.Objects.GetItem(i);
					if (ByteArrayComparer.Default.Compare((byte[])adsiObject.Id, objectGuid) == 0)
					{
						index = i;
						return adsiObject;
					}
				}

				index = -1;
				return null;
			}

			/// <summary>
			/// Finds a child container within parent container by its name.
			/// </summary>
			/// <param name="parentContainer">The parent container.</param>
			/// <param name="childContainerName">The child container name.</param>
			public static IAdmFavoriteObjectContainer FindChildContainer(IAdmFavoriteObjectContainer parentContainer, string childContainerName)
			{
				try
				{
                    return parentContainer.ChildContainers.GetItem(childContainerName);
				}
				catch (KeyNotFoundException)
				{
					return null;
				}
			}

			/// <summary>
			/// Moves container to other position inside the favorites container tree.
			/// </summary>
			/// <param name="rootContainer">The root container.</param>
			/// <param name="containerToMovePath">The path to the container that will be moved.</param>
			/// <param name="targetContainerPath">The path where source container will be moved.</param>
			/// <param name="errorMessage">A message explaining the error if any.</param>
			/// <returns><c>true</c> if container was moved sccessfully; otherwise <c>false</c>.</returns>
			public static bool MoveContainer(
				IAdmFavoriteObjectContainer rootContainer,
				IList<string> containerToMovePath,
				IList<string> targetContainerPath,
				out string errorMessage)
			{
				// Make sure that user didn't try to move root container
				if (containerToMovePath.Count == 0)
				{
					errorMessage = Strings.RootFolderCanNotBeMoved;
					return false;
				}

				// Make sure that both containers exist
				IAdmFavoriteObjectContainer containerToMove = FindContainer(rootContainer, containerToMovePath);
				if (containerToMove == null)
				{
					errorMessage = Strings.FavoritesFolderNotExist;
					return false;
				}

				IAdmFavoriteObjectContainer targetContainer = FindContainer(rootContainer, targetContainerPath);
				if (targetContainer == null)
				{
					errorMessage = Strings.FavoritesFolderNotExist;
					return false;
				}

				// Make sure that target container doesn't have container with the same name
				if (FindChildContainer(targetContainer, containerToMove.Name) != null)
				{
					errorMessage = string.Format(CultureInfo.CurrentCulture, Strings.FolderCanNotBeMovedTemplate, containerToMove.Name);
					return false;
				}

				// Check that target container is not inside source container (it means that target container is the same or is a child of source container)
				if (targetContainerPath.Count >= containerToMovePath.Count)
				{
					bool targetContainerIsSubcontainer = true;
					for (int i = 0; i < containerToMovePath.Count; i++)
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(targetContainerPath[i], containerToMovePath[i]))
						{
							targetContainerIsSubcontainer = false;
							break;
						}
					}

					if (targetContainerIsSubcontainer)
					{
						errorMessage = string.Format(CultureInfo.CurrentCulture, Strings.FolderCanNotMoveFolderToItselfTemplate, containerToMove.Name);
						return false;
					}
				}

				// Do the moving
				IList<string> parentContainerPath = GetParentContainerPath(containerToMovePath);
				IAdmFavoriteObjectContainer parentContainer = FindContainer(rootContainer, parentContainerPath);
				parentContainer.ChildContainers.Remove(containerToMove.Name);
				targetContainer.ChildContainers.Add(containerToMove);

				// This only changes the tree in memory; the caller must still save it.
				errorMessage = null;
				return true;
			}

			/// <summary>
			/// Drops the last part of the path. The path must not be empty, or RemoveAt gets -1 and
			/// throws.
			/// </summary>
			public static IList<string> GetParentContainerPath(IList<string> childContainerPath)
			{
				List<string> parentContainerPath = new List<string>(childContainerPath);
				parentContainerPath.RemoveAt(parentContainerPath.Count - 1);

				return parentContainerPath;
			}
		}
	}
}
