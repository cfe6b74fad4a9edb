using System;
using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory
{
    /// <summary>
    ///   Provides bits that specify the ways of a member search filter usage.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])" />
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])" />
    /// </summary>
    [Flags]
    public enum MemberFilterSelection
    {
        /// <summary>
        ///   No specified ways of filter usage, no member search filter should be used.
        /// </summary>
        None = 0,

        /// <summary>
        ///   Specifies that objects of unknown type can be searched.
        /// </summary>
        Unknown = 1,

        /// <summary>
        ///   Specifies that users, groups, contacts and computers can be searched.
        /// </summary>
        Selected = 2,

        /// <summary>
        ///   Specifies that objects can be search for by custom LDAP filter.
        /// </summary>
        Ldap = 4
    }
}
