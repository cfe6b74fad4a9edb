/*
 * Tells whether an object id is among a user's favorites and adds or removes favorites in the
 * user's tree of favorite containers. Lookups use a set of ids gathered from every container and
 * cached on first use. AddObject and RemoveObject change the tree, save it with SetInfo and drop
 * the cache, so the next lookup rebuilds it. Without a user, lookups see no favorites and changes
 * throw an access-denied COM exception.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Favorites
{
    public class FavoritesAccessor
    {
        private const int AccessDeniedErrorCode = unchecked((int)0x80070005);

        private IAdmUser admUser;
        /// <summary>
        /// Keys are compared by byte content through ByteArrayComparer; only the keys matter and
        /// every value is false. The field stays null until first needed.
        /// </summary>
        private Dictionary<byte[], bool> map;

        internal FavoritesAccessor(IAdmUser admUser)
        {
            this.admUser = admUser;
        }

        private Dictionary<byte[], bool> Map
        {
            get
            {
                if (this.map == null)
                {
                    this.map = this.CreateMap();
                }
                return this.map;
            }
        }

        public bool IsObjectInFavorites(byte[] objectId)
        {
            if (objectId == null)
            {
                throw new ArgumentNullException("objectId");
            }
            return this.Map.ContainsKey(objectId);
        }

        public void AddObject(byte[] objectId, string objectName)
        {
            if (objectId == null)
            {
                throw new ArgumentNullException("objectId");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(objectName, "objectName");

            if (this.admUser == null)
            {
                throw new ComExceptionBuilder(AccessDeniedErrorCode, null)
                    .CreateException();
            }
            AdmFavoriteObject newObject = new AdmFavoriteObject();
            newObject.Id = objectId;
            newObject.Name = objectName;

            // New favorites always go into the root container, never into a child container.
            IAdmFavoriteObjectContainer container = this.admUser.Favorites.RootContainer;
            container.Objects.Add(newObject);
            // The changed container is assigned back before SetInfo saves. The cache is cleared
            // only after the save returns, so a failed save leaves the old cache in place.
            this.admUser.Favorites.RootContainer = container;
            this.admUser.Favorites.SetInfo();
            this.map = null;
        }


        public void RemoveObject(byte[] objectId)
        {
            if (objectId == null)
            {
                throw new ArgumentNullException("objectId");
            }

            if (this.admUser == null)
            {
                throw new ComExceptionBuilder(AccessDeniedErrorCode, null).CreateException();
            }

            IAdmFavoriteObjectContainer container = this.admUser.Favorites.RootContainer;
            // When the id is not found, nothing is saved and the cache is kept.
            if (RemoveObjectFromContainer(container, objectId))
            {
                this.admUser.Favorites.RootContainer = container;
                this.admUser.Favorites.SetInfo();
                this.map = null;
            }
        }

        private Dictionary<byte[], bool> CreateMap()
        {
            Dictionary<byte[], bool> favorites = new Dictionary<byte[], bool>(ByteArrayComparer.Default);
            if (this.admUser == null)
            {
                return favorites;
            }

            AddObjectsFromContainer(favorites, this.admUser.Favorites.RootContainer);
            return favorites;
        }

        private static void AddObjectsFromContainer(Dictionary<byte[], bool> map, IAdmFavoriteObjectContainer container)
        {
            foreach (IAdmFavoriteObject obj in container.Objects)
            {
                // Indexer assignment is used rather than Add, so an id found in several containers
                // does not throw.
                map[(byte[])obj.Id] = false;
            }
            foreach (IAdmFavoriteObjectContainer subContainer in container.ChildContainers)
            {
                AddObjectsFromContainer(map, subContainer);
            }
        }

        private static bool RemoveObjectFromContainer(IAdmFavoriteObjectContainer container, byte[] objectId)
        {
            // Searches this container's own objects first, then each child depth-first, and
            // removes only the first match. Other copies of the same id stay, so
            // IsObjectInFavorites can still report true.
            for (int i = 0; i < container.Objects.Count; i++)
            {
                IAdmFavoriteObject obj = container.Objects.GetItem(i);
                int comparsionResult = ByteArrayComparer.Default.Compare(objectId, (byte[])obj.Id);

                if (comparsionResult == 0)
                {
                    container.Objects.RemoveAt(i);
                    return true;
                }
            }

            foreach (IAdmFavoriteObjectContainer subContainer in container.ChildContainers)
            {
                if (RemoveObjectFromContainer(subContainer, objectId))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
