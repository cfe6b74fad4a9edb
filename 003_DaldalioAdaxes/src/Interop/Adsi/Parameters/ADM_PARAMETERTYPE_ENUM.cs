using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// Defines the type of a parameter. Can be asked through <see cref="Daldalio.Adaxes.Interop.Adsi.Parameters.IAdmParameter.Type"/> property.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_PARAMETERTYPE_ENUM
    {
        /// <summary>
        /// Specifies Check Box parameter that can be mapped on boolean Adaxes functions, e.g. <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDirectoryObject.GetAccountEnabled"/> and <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDirectoryObject.SetAccountEnabled"/> for AccountEnabled parameter.
        /// </summary>
        ADM_PARAMETERTYPE_CHECK = 0,

        /// <summary>
        /// Specifies Textbox parameter that can be mapped on ordinary Adaxes functions, e.g. <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDirectoryObject.GetObjectDN"/> and <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDirectoryObject.SetObjectDN"/> for ObjectDN parameter.
        /// </summary>
		ADM_PARAMETERTYPE_TEXT = 1,

		/// <summary>
		/// Specifies Date Picker parameter that can be used to get and set dates.
		/// </summary>
		ADM_PARAMETERTYPE_DATETIME = 2,

        /// <summary>
        /// Specifies List parameter that returns a variant of BSTR (implemented in C# through string variable).
        /// </summary>
        ADM_PARAMETERTYPE_LIST = 3,

        /// <summary>
        /// Specifies Check List parameter.
        /// </summary>
        ADM_PARAMETERTYPE_CHECKLIST = 4,

        /// <summary>
        /// Specifies Select Directory Object parameter that can be mapped on <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDirectoryObject"/> Adaxes interface, e.g. <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDomain.CreateObject"/> for NewObject parameter.
        /// </summary>
		ADM_PARAMETERTYPE_DIRECTORYOBJECT = 5,

        /// <summary>
        /// Specifies Select Property Name parameter.
        /// </summary>
        ADM_PARAMETERTYPE_PROPERTYNAME = 6,

        /// <summary>
        /// This parameter type is no longer supported.
        /// </summary>
        [Obsolete("The LDAP Filter parameter is not supported anymore.")]
        ADM_PARAMETERTYPE_LDAPFILTER = 7,
        ADM_PARAMETERTYPE_ENCRYPTEDTEXT = 8,
        ADM_PARAMETERTYPE_LOWERCASETEXT = 9,
        ADM_PARAMETERTYPE_INTEGER = 10,
        ADM_PARAMETERTYPE_USERDEFINED = 11
    }
}
