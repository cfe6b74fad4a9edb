/*
 * Node of the tree that TreeViewSearchRequestHandler builds. It holds an optional directory object
 * and a child list, plus a match flag that the handler uses while building the tree.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using System.Collections.Generic;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    public class TreeViewSearchResultItem
    {
        private DirectoryObjectDto directoryObject;
        private readonly List<TreeViewSearchResultItem> children;
        private bool isMatchFilter;

        public TreeViewSearchResultItem(DirectoryObjectDto directoryObject,
            List<TreeViewSearchResultItem> children,
            bool isMatchFilter = false)
        {
            this.directoryObject = directoryObject;
            // A null argument becomes an empty list, so callers can always read Count or call Add
            // on Children.
            this.children = children ?? new List<TreeViewSearchResultItem>();
            this.isMatchFilter = isMatchFilter;
        }

        public DirectoryObjectDto DirectoryObject
        {
            get => directoryObject;
            // Settable so that a placeholder created for an ancestor can be filled in once the
            // object is loaded.
            set => directoryObject = value;
        }

        public List<TreeViewSearchResultItem> Children
        {
            get { return this.children; }
        }

        /// <summary>
        /// Excluded from JSON; it only steers which roots the handler returns.
        /// </summary>
        [JsonIgnore]
        public bool IsMatchFilter
        {
            get { return this.isMatchFilter; }
            set { this.isMatchFilter = value; }
        }
    }
}
