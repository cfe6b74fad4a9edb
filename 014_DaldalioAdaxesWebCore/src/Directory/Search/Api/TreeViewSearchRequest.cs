/*
 * MediatR request whose handler returns a TreeViewSearchResultItem array. It carries the search
 * scope, the object name text and a size limit, all fixed at construction without validation.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api
{
    public class TreeViewSearchRequest : IRequest<TreeViewSearchResultItem[]>
    {
        private readonly DirectorySearchScopeDto scope;
        private readonly string objectName;
        private readonly int sizeLimit;

        public TreeViewSearchRequest(DirectorySearchScopeDto scope, string objectName, int sizeLimit)
        {
            this.scope = scope; ;
            this.objectName = objectName;
            this.sizeLimit = sizeLimit;
        }

        public DirectorySearchScopeDto Scope
        {
            get { return this.scope; }
        }

        public string ObjectName
        {
            get { return this.objectName; }
        }

        /// <summary>
        /// TreeViewSearchRequestHandler applies this limit only to its first name search, not to
        /// the later loading of parent containers.
        /// </summary>
        public int SizeLimit
        {
            get { return this.sizeLimit; }
        }
    }
}
