/*
 * Reads and writes a list of home actions in which the XML tag decides the element type. Each
 * recognized tag, such as "deleteObject", maps to its own element class, and the collection
 * creates that class when the tag is read. The ElementName of each subclass must equal its key
 * here, or a saved action cannot be loaded again.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    [ConfigurationCollection(typeof(HomeActionElement),
        CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class HomeActionElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// These tag names match the ElementName values that the element classes return. Adding an
        /// action means adding a constant, a map entry and a matching ElementName.
        /// </summary>
        internal const string CreateObjectActionName = "createObject";
        internal const string DisableAccountActionName = "disableAccount";
        internal const string EnableAccountActionName = "enableAccount";
        internal const string UnlockAccountActionName = "unlockAccount";
        internal const string AddGroupMemberActionName = "addGroupMember";
        internal const string RemoveGroupMemberActionName = "removeGroupMember";
        internal const string ManageGroupMembershipActionName = "manageGroupMembership";
        internal const string ModifyObjectActionName = "modifyObject";
        internal const string ResetPasswordActionName = "resetPassword";
        internal const string ChangePasswordActionName = "changePassword";
        internal const string DeleteObjectActionName = "deleteObject";
        internal const string CustomCommandActionName = "customCommand";
        internal const string CreateExchangeMailboxActionName = "createExchangeMailbox";
        internal const string MoveExchangeMailboxActionName = "moveExchangeMailbox";
        internal const string ModifyExchangePropertiesActionName = "modifyExchangeProperties";
        internal const string MoveObjectActionName = "moveObject";
        internal const string CopyObjectActionName = "copyObject";
        internal const string ExternalLinkActionName = "externalLink";
        internal const string SendSmsActionName = "sendSms";
        internal const string ViewObjectActionName = "viewObject";
        internal const string ModifyO365PropertiesActionName = "modifyO365Properties";

        /// <summary>
        /// Ordinal comparison makes tags case-sensitive: "deleteObject" is found, but
        /// "DeleteObject" is not.
        /// </summary>
        private static readonly Dictionary<string, Type> elementTypesMap = new Dictionary<string, Type>(StringComparer.Ordinal)
        {
            { CreateObjectActionName, typeof(CreateObjectHomeActionElement) },
            { DisableAccountActionName, typeof(DisableAccountHomeActionElement) },
            { EnableAccountActionName, typeof(EnableAccountHomeActionElement) },
            { UnlockAccountActionName, typeof(UnlockAccountHomeActionElement) },
            { AddGroupMemberActionName, typeof(AddGroupMemberHomeActionElement) },
            { RemoveGroupMemberActionName, typeof(RemoveGroupMemberHomeActionElement) },
            { ManageGroupMembershipActionName, typeof(ManageGroupMembershipHomeActionElement) },
            { ModifyObjectActionName, typeof(ModifyObjectHomeActionElement) },
            { ResetPasswordActionName, typeof(ResetPasswordHomeActionElement) },
            { ChangePasswordActionName, typeof(ChangePasswordHomeActionElement) },
            { DeleteObjectActionName, typeof(DeleteObjectHomeActionElement) },
            { CustomCommandActionName, typeof(CustomCommandHomeActionElement) },
            { CreateExchangeMailboxActionName, typeof(CreateExchangeMailboxHomeActionElement) },
            { MoveExchangeMailboxActionName, typeof(MoveExchangeMailboxHomeActionElement) },
            { ModifyExchangePropertiesActionName, typeof(ModifyExchangePropertiesHomeActionElement) },
            { MoveObjectActionName, typeof(MoveObjectHomeActionElement) },
            { CopyObjectActionName, typeof(CopyObjectHomeActionElement) },
            { ExternalLinkActionName, typeof(ExternalLinkHomeActionElement) },
            { SendSmsActionName, typeof(SendSmsHomeActionElement) },
            { ViewObjectActionName, typeof(ViewObjectHomeActionElement) },
            { ModifyO365PropertiesActionName, typeof(ModifyO365PropertiesHomeActionElement) },
        };

        /// <summary>
        /// The configuration system calls this for each child tag to ask whether it is an item of
        /// this collection. Only tags listed in the map are accepted.
        /// </summary>
        protected override bool IsElementName(string elementName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(elementName, "elementName");

            return elementTypesMap.ContainsKey(elementName);
        }

        /// <summary>
        /// This reports BasicMap, the same type named in the ConfigurationCollection attribute, so
        /// items appear under their own tag names instead of add, remove and clear directives.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        /// <summary>
        /// No single type fits every tag, so this overload refuses. Elements are built only through
        /// the overload that takes the tag name.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The element itself is the key, because no attribute of a home action is used to tell
        /// items apart.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return element;
        }

        /// <summary>
        /// Looks the tag up in the map and builds the class with its parameterless constructor. For
        /// example, "sendSms" yields a new SendSmsHomeActionElement, while an unknown tag ends in
        /// ArgumentException.
        /// </summary>
        protected override ConfigurationElement CreateNewElement(string elementName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(elementName, "elementName");

            Type type;
            if (elementTypesMap.TryGetValue(elementName, out type))
            {
                return (ConfigurationElement)Activator.CreateInstance(type);
            }

            throw new ArgumentException(null, "elementName");
        }

        public HomeActionElement this[int index]
        {
            get { return (HomeActionElement)BaseGet(index); }
        }

        public void Add(HomeActionElement element)
        {
            BaseAdd(element);
        }

        public void Clear()
        {
            BaseClear();
        }

        /// <summary>
        /// Removes an element only when it is already present, so passing one that is not in the
        /// collection does nothing.
        /// </summary>
        public void Remove(HomeActionElement element)
        {
            if (BaseIndexOf(element) >= 0)
            {
                BaseRemove(GetElementKey(element));
            }
        }
    }
}
