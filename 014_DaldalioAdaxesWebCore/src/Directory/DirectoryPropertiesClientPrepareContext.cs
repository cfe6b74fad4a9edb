/*
 * Captures what the client-side property preparer needs to know about one directory object: its
 * GUID, its class, its directory type and the property names the caller asked for. The two
 * factories fill the same immutable shape, one from a transfer object and one from a live
 * directory object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public class DirectoryPropertiesClientPrepareContext
    {
        public Guid ObjectId
        {
            get;
            init;
        }

        public string ObjectType
        {
            get;
            init;
        }

        public DirectoryType DirectoryType
        {
            get;
            init;
        }

        public string[] RequestedProperties
        {
            get;
            init;
        }

        /// <summary>
        /// Throws ArgumentNullException on a null object or property list. ToArray enumerates the
        /// requested names once, so later changes to the source sequence do not reach the context.
        /// </summary>
        public static DirectoryPropertiesClientPrepareContext Create(DirectoryObjectDto dto, IEnumerable<string> requestedProperties)
        {
            ArgumentNullException.ThrowIfNull(dto);
            ArgumentNullException.ThrowIfNull(requestedProperties);

            return new DirectoryPropertiesClientPrepareContext
            {
                ObjectId = dto.Guid,
                ObjectType = dto.ObjectType,
                DirectoryType = dto.DirectoryType,
                RequestedProperties = requestedProperties.ToArray(),
            };
        }

        /// <summary>
        /// Works like the DTO factory, but reads the GUID through GetObjectGuid and takes
        /// ObjectType from the object's Class.
        /// </summary>
        public static DirectoryPropertiesClientPrepareContext Create(IDirectoryObject obj, IEnumerable<string> requestedProperties)
        {
            ArgumentNullException.ThrowIfNull(obj);
            ArgumentNullException.ThrowIfNull(requestedProperties);

            return new DirectoryPropertiesClientPrepareContext
            {
                ObjectId = obj.GetObjectGuid(),
                ObjectType = obj.Class,
                DirectoryType = obj.DirectoryType,
                RequestedProperties = requestedProperties.ToArray(),
            };
        }
    }
}
