using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Parameters;
using System;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// Request to run a custom command on an object. A null parameter array becomes empty, so
    /// callers can loop over it without a check.
    /// </summary>
    public class CustomCommandArgModel : CustomCommandBaseModel
    {
        public CustomCommandArgModel(Guid customCommandId, ParameterValueDtoBase[] parameters, DirectoryObjectKey directoryObject, bool allowValueReference)
            : base(customCommandId)
        {
            this.allowValueReference = allowValueReference;
            this.directoryObject = directoryObject;
            // Only the object key is writable; the parameters and the reference flag are fixed
            // when built.
            this.parameters = parameters ?? Array.Empty<ParameterValueDtoBase>();
        }

        /// <summary>
        /// Object information
        /// </summary>
        [Required]
        public DirectoryObjectKey DirectoryObject { get => directoryObject; set => directoryObject = value; }

        /// <summary>
        /// Values of command parameters
        /// </summary>
        public ParameterValueDtoBase[] Parameters => parameters;

        /// <summary>
        /// Allow to use value references in command parameters values: directory attribute values, custom command parameters values
        /// </summary>
        public bool AllowValueReference => allowValueReference;

        private readonly bool allowValueReference;
        private readonly ParameterValueDtoBase[] parameters;
        private DirectoryObjectKey directoryObject;
    }
}
