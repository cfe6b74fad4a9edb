using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public interface IDirectorySchemaUtils
    {
        /// <summary>
        /// Returns a value that changes when the schema changes, usable as a cache key.
        /// </summary>
        long CalculateSchemaUsnChanged(IAdmServiceSchema schema);

        IAdmClass GetObjectClassByName(IAdmServiceSchema schema, string className);

        string[] ConvertObjectClassGuidsToNames(IAdmServiceSchema schema, string[] objectClassGuids);

        /// <summary>
        /// Gets the the specified Active Directory class relative distinguished name type, which corresponds to the naming attribute of the RDN.
        /// A named relative distinguished name (RDN) type is the type of the leftmost, or naming, attribute of the RDN that
        /// identifies an entry within the scope of its parent. For example, in the RDN cn=Admin-Server,
        /// Admin-Sever is an RDN value of the commonName (RDN type) attribute.
        /// </summary>
        /// <param name="schema">The schema.</param>
        /// <param name="className">Name of the class.</param>
        /// <returns>Value of Admin-RDN-Type property if is set or 'name'.</returns>
        string GetObjectClassRdnType(IAdmServiceSchema schema, string className);

        /// <summary>
        /// Gets the object class display name.
        /// </summary>
        /// <param name="schema">The schema.</param>
        /// <param name="className">Name of the class.</param>
        /// <returns></returns>
        string GetObjectClassDisplayName(IAdmServiceSchema schema, string className);
        /// <summary>
        /// Same as the overload above but takes an already resolved class.
        /// </summary>
        string GetObjectClassDisplayName(IAdmClass admClass);

        DirectoryPropertyType GetPropertyType(IADsProperty property);
        IAdmProperty GetPropertyByName(IAdmServiceSchema schema, string propertyName);

        /// <summary>
        /// The display name can depend on the object class, so the class is passed in.
        /// </summary>
        string GetPropertyDisplayName(IAdmServiceSchema schema, string propertyName, string objectClass);
        string GetPropertyDisplayName(IAdmProperty admProperty, string objectClass);
    }
}
