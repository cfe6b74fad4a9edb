using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
    /// <summary>
    /// Parameter for binary properties.
    /// </summary>
    class DirectoryPropertiesSectionItemBinaryParams : DirectoryPropertiesSectionItemParams
    {
        /// <summary>
        /// The content kind stored in the binary attribute, fixed at construction.
        /// </summary>
        private readonly ADM_WEBUI_BINARY_EDITOR_CONTENT_ENUM contentType;

        /// <summary>
        /// Initializes a new instance of <see cref="DirectoryPropertiesSectionItemBinaryParams"/> class.
        /// </summary>
        /// <param name="contentType">Type of content stored on Binary attribute.</param>
        public DirectoryPropertiesSectionItemBinaryParams(ADM_WEBUI_BINARY_EDITOR_CONTENT_ENUM contentType)
        {
            this.contentType = contentType;
        }

        /// <summary>
        /// Gets type of the parameters.
        /// </summary>
        public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
        {
            // Must match the id that DirectoryPropertyParametersJsonConverter maps back to this
            // class. The class is internal, but the converter can still create it.
            get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsBinary; }
        }

        /// <summary>
        /// Gets a type of content of stored on Binary attribute.
        /// </summary>
        public ADM_WEBUI_BINARY_EDITOR_CONTENT_ENUM ContentType
        {
            get { return contentType; }
        }
    }
}
