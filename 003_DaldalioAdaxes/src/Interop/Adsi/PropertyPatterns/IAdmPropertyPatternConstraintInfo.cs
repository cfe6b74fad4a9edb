using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
    /// <summary>
    /// What a constraint of a property pattern item requires.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPropertyPatternConstraintInfo
    {
        string Description { get; }

        string DescriptionXml { get; }

        ADM_PROPERTYCONSTRAINTTYPE_ENUM Type { get; }

        ADM_PROPERTYCONSTRAINTCATEGORY_ENUM Category { get; }
    }
}
