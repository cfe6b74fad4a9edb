using System.Configuration;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// Represents a link to an Active Directory object to be displayed
    /// under the Active Directory panel in the Active Directory Management home page.
    /// </summary>
    public class CustomDirectoryObjectElement : ConfigurationElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomDirectoryObjectElement"/> class.
        /// </summary>
        public CustomDirectoryObjectElement()
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="CustomDirectoryObjectElement"/> class.
        /// </summary>
        /// <param name="objectDN">A distinguished name of an Active Directory object.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the <paramref name="objectDN"/> is <B>null</B>.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown if the <paramref name="objectDN"/> is empty or consists of white-space characters only.
        /// </exception>
        public CustomDirectoryObjectElement(string objectDN)
        {
            // Validated before assignment, so a rejected DN leaves the element unchanged.
            ExceptionHelper.ThrowIfNullOrEmpty(objectDN, "objectDN");
            this.ObjectDN = objectDN;
        }

        /// <summary>
        /// Gets or sets a distinguished name of an Active Directory object
        /// to be displayed in the Active Directory panel as a link to the Manage Directory view.
        /// </summary>
        [ConfigurationProperty("objectDN", IsRequired = true, IsKey = true)]
        public string ObjectDN
        {
            get
            {
                // Required and the key, so the DN decides identity within a collection and two
                // entries with the same DN collide.
                return (string)this["objectDN"];
            }
            set
            {
                this["objectDN"] = value;
            }
        }
    }
}
