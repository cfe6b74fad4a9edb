using System;
using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    ///   Provides values that specify the type of objects to search for, in search components.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])" />
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])" />
    /// </summary>
    [Flags]
    public enum SearchObjectTypes
    {
        /// <summary>
        ///   Specifies that the objects of none type should be searched.
        /// </summary>
        None = 0,

        /// <summary>
        ///   Specifies that the enabled users should be searched.
        /// </summary>
        UsersEnabled = 2,

        /// <summary>
        ///   Specifies that the disabled users should be searched.
        /// </summary>
        UsersDisabled = 1,

        /// <summary>
        ///   Specifies that the users should be searched.
        /// </summary>
        Users = UsersDisabled | UsersEnabled,

        /// <summary>
        ///   Specifies that the security groups should be searched.
        /// </summary>
        GroupsSecurity = 4,

        /// <summary>
        ///   Specifies that the distribution groups should be searched.
        /// </summary>
        GroupsDistribution = 8,

        /// <summary>
        ///   Specifies that the groups should be searched.
        /// </summary>
        Groups = GroupsSecurity | GroupsDistribution,

        /// <summary>
        ///   Specifies that the contacts should be searched.
        /// </summary>
        Contacts = 16,

        /// <summary>
        ///   Specifies that the computers should be searched.
        /// </summary>
        Computers = 32
    }
}
