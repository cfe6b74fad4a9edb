/*
 * Edits two lists of directory object type names held by a browse settings element: the types
 * shown in the child-object grid and those shown in the browse tree dialog. Load copies both
 * element collections into the lists, and Save clears each collection and writes the lists back in
 * order. IsModified compares them ignoring letter case and order. Load, IsModified and Save
 * require the element to be assigned first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceBrowseActiveDirectorySettings : WebInterfaceSettingsImpl
    {
        private BrowseActiveDirectorySettingsElement browseADElement;

        private List<string> gridObjectTypes;
        private List<string> browseDialogObjectTypes;

        public WebInterfaceBrowseActiveDirectorySettings(string configurationType)
            : base(configurationType)
        {
            this.gridObjectTypes = new List<string>();
            this.browseDialogObjectTypes = new List<string>();
        }

        public List<string> GridObjectTypes
        {
            get { return gridObjectTypes; }
        }
        
        public List<string> BrowseDialogObjectTypes
        {
            get { return browseDialogObjectTypes; }
        }

        public override object ConfigurationObject
        {
            get { return browseADElement; }
            set
            {
                browseADElement = value as BrowseActiveDirectorySettingsElement;
                if (browseADElement == null)
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(BrowseActiveDirectorySettingsElement));
            }
        }
        
        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(browseADElement);

            // Intersect is lazy and is enumerated again by each Count call; it yields distinct
            // names, compared case-insensitively.
            IEnumerable<string> intersectionGridObjects =
                    this.gridObjectTypes.Intersect(browseADElement.ChildObjectGridObjectTypes.Cast<string>(),
                        StringComparer.OrdinalIgnoreCase);
            // The two sides count as equal when the intersection is as large as both of them. For
            // example, ['user', 'group'] against 'User', 'Group' gives 2 = 2 = 2 and no change.
            // ['user', 'user'] against 'user', 'user' gives an intersection of 1, so it is
            // reported as modified.
            if (intersectionGridObjects.Count() != this.gridObjectTypes.Count ||
                    intersectionGridObjects.Count() != browseADElement.ChildObjectGridObjectTypes.Count)
            {
                return true;
            }
            IEnumerable<string> intersectionBrowseAd =
                    this.browseDialogObjectTypes.Intersect(browseADElement.BrowseTreeViewObjectTypes.Cast<string>(), 
                        StringComparer.OrdinalIgnoreCase);
            if (intersectionBrowseAd.Count() != this.browseDialogObjectTypes.Count ||
                    intersectionBrowseAd.Count() != browseADElement.BrowseTreeViewObjectTypes.Count)
            {
                return true;
            }
            return false;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(browseADElement);

            // Cleared before filling, so repeated loads do not accumulate entries.
            this.gridObjectTypes.Clear();
            foreach (string type in browseADElement.ChildObjectGridObjectTypes)
            {
                this.gridObjectTypes.Add(type);
            }

            this.browseDialogObjectTypes.Clear();
            foreach (string type in browseADElement.BrowseTreeViewObjectTypes)
            {
                this.browseDialogObjectTypes.Add(type);
            }
        }

        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(browseADElement);

            // The collection is rebuilt from scratch, so its order follows the list and every list
            // entry, duplicates included, is passed to Add.
            browseADElement.ChildObjectGridObjectTypes.Clear();
            foreach (string objectType in this.gridObjectTypes)
            {
                browseADElement.ChildObjectGridObjectTypes.Add(objectType);
            }

            browseADElement.BrowseTreeViewObjectTypes.Clear();
            foreach (string objectType in this.browseDialogObjectTypes)
            {
                browseADElement.BrowseTreeViewObjectTypes.Add(objectType);
            }
        }

        public override void CopyTo(object copy)
        {
        }
    }
}
