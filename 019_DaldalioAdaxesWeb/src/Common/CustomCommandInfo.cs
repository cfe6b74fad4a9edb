/*
 * Immutable description of a custom command, with its id, name, description, confirmation,
 * optional icon index and object types, plus helpers that load the command list from the service.
 * The context overload caches the sorted list in the request's Items, so the service is queried at
 * most once per request. The service overload converts each service record, drops any that fail,
 * and sorts by name. The object-type overload filters the cached list down to commands for one
 * type.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

#endregion

namespace Daldalio.Adaxes.Web.Common
{
    public sealed class CustomCommandInfo
    {
        internal const string ItemsKey = "CustomCommandInfo.AvailableCommands";

        private Guid id;

        private string name;

        private string description;

        private string confirmation;

        /// <summary>
        /// Null when the service gives no icon or gives one that is not a boxed int.
        /// </summary>
        private int? iconIndex;

        /// <summary>
        /// Sets built by CreateCustomCommandInfo compare case-insensitively; the constructor keeps
        /// whatever set it is given.
        /// </summary>
        private HashSet<string> objectTypes;

        public CustomCommandInfo(Guid id, string name, string description, string confirmation, int? iconIndex, HashSet<string> objectTypes)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            if (objectTypes == null)
                throw new ArgumentNullException("objectTypes");

            this.id = id;
            this.name = name;
            this.description = description;
            this.confirmation = confirmation;
            this.iconIndex = iconIndex;
            this.objectTypes = objectTypes;
        }


        /// <summary>
        /// An empty format gives the default hyphenated GUID form, read with the invariant culture.
        /// </summary>
        public string Id
        {
            get { return id.ToString("", System.Globalization.CultureInfo.InvariantCulture); }
        }


        public Guid IdAsGuid
        {
            get { return id; }
        }


        public string Name
        {
            get { return name; }
        }


        public string Description
        {
            get { return description; }
        }


        public string Confirmation
        {
            get { return confirmation; }
        }


        public int? IconIndex
        {
            get { return iconIndex; }
        }

        /// <summary>
        /// Returns the stored set itself, so changes made through it change this command.
        /// </summary>
        public HashSet<string> ObjectTypes
        {
            get { return objectTypes; }
        }


        public static ReadOnlyCollection<CustomCommandInfo> FetchCustomCommands(IHttpContext context)
        {
            if (context == null)
                throw new System.ArgumentNullException("context");

            // The first call in a request fills the cache. Later calls in the same request reuse
            // it, even if commands change meanwhile.
            if (!context.Items.Contains(ItemsKey))
            {
                //Get the custom commands.
                IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);

                context.Items[ItemsKey] = FetchCustomCommands(service);
            }

            return (ReadOnlyCollection<CustomCommandInfo>)context.Items[ItemsKey];
        }


        public static ReadOnlyCollection<CustomCommandInfo> FetchCustomCommands(IAdmService service)
        {
            // Any failure gives an empty list instead of an exception: the service lacking
            // IAdmService2, a failed query, or a result that is not object[]. A null service gives
            // an empty list too.
            object[] commandInfos = new object[0];

            if (service != null)
            {
                try
                {
                    IAdmService2 service2 = (IAdmService2)service;

                    IAdmConfigurationQueries configurationQueries = service2.GetConfigurationQueries();

                    commandInfos = (object[])configurationQueries.GetCustomCommandsInfo(true);
                }
                catch (Exception)
                {
                    commandInfos = new object[0];
                }
            }

            List<CustomCommandInfo> customCommands = new List<CustomCommandInfo>(commandInfos.Length);

            // The foreach casts each element to IAdmCustomCommandInfo before the try, so only
            // failures inside the conversion are skipped.
            foreach (IAdmCustomCommandInfo adminCommandInfo in commandInfos)
            {
                try
                {
                    CustomCommandInfo customCommandInfo = CreateCustomCommandInfo(adminCommandInfo);

                    customCommands.Add(customCommandInfo);
                }
                catch (Exception)
                {
                }
            }

            // Sorting uses the current culture, so the order can differ between request cultures.
            customCommands.Sort(CompareCommandInfoByName);

            return customCommands.AsReadOnly();
        }


        public static ReadOnlyCollection<CustomCommandInfo> FetchCustomCommands(string objectType, IHttpContext context)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

            // Works on a copy, so filtering never changes the list cached in Items.
            List<CustomCommandInfo> customCommands = new List<CustomCommandInfo>(FetchCustomCommands(context));

            // remove irrelevant commands

            for (int i = customCommands.Count - 1; i >= 0; i--)
            {
                // The loop runs backward so that RemoveAt does not shift elements not yet visited.
                // Type matching ignores case for sets built from the service.
                if (!customCommands[i].ObjectTypes.Contains(objectType))
                    customCommands.RemoveAt(i);
            }

            return customCommands.AsReadOnly();
        }


        private static CustomCommandInfo CreateCustomCommandInfo(IAdmCustomCommandInfo admCustomCommandInfo)
        {
            // A malformed id throws here; the caller's loop catches it and leaves that command
            // out.
            Guid id = new Guid(admCustomCommandInfo.Id);
            string name = admCustomCommandInfo.Name;
            string description = admCustomCommandInfo.Description;
            string confirmation = admCustomCommandInfo.Confirmation;

            int? iconIndex = null;

            if (admCustomCommandInfo.Icon != null)
            {
                try
                {
                    // This is an unboxing cast and works only for a boxed int. A boxed short or
                    // long throws InvalidCastException, and the icon index becomes null.
                    iconIndex = (int)admCustomCommandInfo.Icon;
                }
                catch (InvalidCastException)
                {
                    iconIndex = null;
                }
            }

            HashSet<string> objectTypes =
                new HashSet<string>(admCustomCommandInfo.GetObjectTypes(), StringComparer.OrdinalIgnoreCase);

            return new CustomCommandInfo(id, name, description, confirmation, iconIndex, objectTypes);
        }


        private static int CompareCommandInfoByName(CustomCommandInfo x, CustomCommandInfo y)
        {
            return StringComparer.CurrentCulture.Compare(x.Name, y.Name);
        }
    }
}
