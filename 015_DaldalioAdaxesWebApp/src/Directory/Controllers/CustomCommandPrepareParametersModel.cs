/*
 * Request model for preparing custom command parameters. On top of the inherited command
 * identifier it carries the directory object to act on, a flag saying whether value references
 * should be resolved, and the default parameter values. Only the directory object can be changed
 * after construction; the flag and the defaults stay fixed.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Parameters;
using System;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    public class CustomCommandPrepareParametersModel : CustomCommandBaseModel
    {
        public CustomCommandPrepareParametersModel(Guid customCommandId, ParameterValueDtoBase[] parameterDefaultValues, DirectoryObjectKey directoryObject, bool resolveValueReferences)
            : base(customCommandId)
        {
            this.resolveValueReferences = resolveValueReferences;
            this.directoryObject = directoryObject;
            // A null array is turned into an empty one, so code reading ParameterDefaultValues can
            // loop over it without a null check.
            this.parameterDefaultValues = parameterDefaultValues ?? Array.Empty<ParameterValueDtoBase>();
        }

        /// <summary>
        /// Current object information
        /// </summary>
        public DirectoryObjectKey DirectoryObject { get => directoryObject; set => directoryObject = value; }

        /// <summary>
        /// Do need to resolve dynamic defaults
        /// </summary>
        public bool ResolveValueReferences => resolveValueReferences;

        /// <summary>
        /// Default values of command parameters
        /// </summary>
        public ParameterValueDtoBase[] ParameterDefaultValues => parameterDefaultValues;

        private readonly bool resolveValueReferences;
        private readonly ParameterValueDtoBase[] parameterDefaultValues;
        private DirectoryObjectKey directoryObject;
    }
}
