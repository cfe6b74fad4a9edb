using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// Specifies Select Directory Object parameter that can be mapped on <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDirectoryObject"/> Adaxes interface, e.g. <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDomain.CreateObject"/> for NewObject parameter.
    /// </summary>
    [ComVisible(true),
    Guid("7AEB7F27-3B89-4023-919A-3B1BD2E3DAE6"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameterDirectoryObject : IAdmParameter
    {
        /// <summary>
        /// Gets or sets the value of the separator used if this parameter allows you to return multiple directory objects.
        /// </summary>
        /// <returns>Returns the separator for the directory objects.</returns>
        string Separator { get; set; }
        
        /// <summary>
        /// Gets or sets select object parameters that configure the dialog box that appears when you want to assign or change a directory object.
        /// </summary>
        IAdmSelectObjectParameters SelectObjectParameters { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether a directory object can be empty.
        /// </summary>
        bool AllowEmptyValue { get; set; }
        
        /// <summary>
        /// Gets or sets a collection of predefined objects that are displayed at the top of the list of objects in the dialog box where you can choose a directory object.
        /// </summary>
        IAdmPredefinedObject[] PredefinedObjects { get; set; }
        
        /// <summary>
        /// Dynamic creation of predefined objects.
        /// </summary>
        IAdmPredefinedObject CreatePredefinedObject();
    }
}
