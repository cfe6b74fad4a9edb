/*
 * Contract for code that handles one directory property: it names the property, adds what it needs
 * loaded, reads values and saves modifications.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    public interface IDirectoryPropertyCustomPersister
    {
        string PropertyName { get; }


        void AddRequiredProperties(HashSet<string> container);

        object[] LoadValues(IAdmPropertyList propertyList);

        void SaveValues(DirectoryPropertyModification modification, IAdmTop admTop);
    }
}
