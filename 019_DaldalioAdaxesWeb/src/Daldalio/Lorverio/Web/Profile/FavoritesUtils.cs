/*
 * Converts favorites folder paths (lists of folder names from the root down) to and from a single
 * string through StringArrayConverter. It also resolves such a path against a root favorites
 * container by descending one child per name.
 */
using System;
using System.Collections.Generic;
using Daldalio.Lorverio.Interop.Adsi.PersistentObjects;
using System.Web.UI.WebControls;
using Daldalio.Lorverio.Utils;

namespace Daldalio.Lorverio.Web.Profile
{
    public static class FavoritesUtils
    {
        public static string ConvertContainerPathToString(
            IList<string> path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // The converter is given a string array, so the list is copied into one first.
            string[] pathArray = new string[path.Count];
            path.CopyTo(pathArray, 0);

            StringArrayConverter converter = new StringArrayConverter();

            return (string)converter.ConvertTo(pathArray, typeof(string));
        }

        public static IList<string> ConvertStringToContainerPath(string str)
        {
            if (str == null)
            {
                throw new ArgumentNullException("str");
            }

            StringArrayConverter converter = new StringArrayConverter();

            return (string[])converter.ConvertFrom(str);
        }

        public static IAdmFavoriteObjectContainer FindContainer(
            IAdmFavoriteObjectContainer rootContainer,
            IList<string> path)
        {
            if (rootContainer == null)
            {
                throw new ArgumentNullException("rootContainer");
            }

            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // Walks down from the root one level per name. An empty path returns the root itself,
            // and a path A, B returns the child B of the root's child A.
            IAdmFavoriteObjectContainer currentContainer = rootContainer;

            foreach (string childContainerName in path)
            {
                try
                {
                    currentContainer = currentContainer.ChildContainers.
                        GetItem(childContainerName);
                }
                catch (KeyNotFoundException)
                {
                    // A name missing at any level ends the walk with null instead of letting the
                    // exception escape.
                    return null;
                }
            }

            return currentContainer;
        }
    }
}
