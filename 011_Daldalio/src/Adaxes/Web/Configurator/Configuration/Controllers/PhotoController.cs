namespace Daldalio.Adaxes.Web.Configurator.Configuration.Controllers
{
    using System.Threading.Tasks;
    using System.Web.Http;

    using Daldalio.Adaxes.Web.Common.AccessControl.Http;
    using Daldalio.Adaxes.Web.Common.Configuration;
    using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
    using Daldalio.Adaxes.Web.Common.Directory;
    using Daldalio.Adaxes.Web.Common.Directory.Controllers;


    /// <summary>
    /// Provides methods for getting user thumbnail.
    /// </summary>
    [AdmAuthorize]
    [ConfigurationTypeRestrictFilter(
        WebUIConfigurationType.SelfService,
        WebUIConfigurationType.Console)]
    public class PhotoController : DirectoryController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PhotoController"/> class.
        /// </summary>
        /// <param name="admObjectProvider">The ADM object provider.</param>
        /// <param name="configurationRestrictor">The general configuration restrictor.</param>
        public PhotoController(
            IAdmObjectProvider admObjectProvider,
            IConfigurationRestrictor configurationRestrictor)
            : base(admObjectProvider, configurationRestrictor)
        {
        }

        #region Actions

        /// <summary>
        /// Gets the photo private data.
        /// </summary>
        /// <param name="key">The object key.</param>
        /// <returns> If found returns the  selected user thumbnail picture, otherwise null.</returns>
        [System.Web.Http.HttpGet]
        [System.Web.Http.ActionName("Data")]
        public async Task<byte[]> GetPhotoData(DirectoryObjectKey key)
        {
            this.EnsureThatNotNull(key, "key");
            var wrapper = await this.GetAdmTopWrapperAsync(key);
            // A missing object is not an error here; the action falls through and returns null.
            if (wrapper != null)
            {
                // The property is read as a multi-valued attribute and the returned task is cast
                // to Task<object[]>; if the value comes back in another shape the cast throws
                // instead of yielding null.
                var thumbnailPhoto =
                    await (Task<object[]>)wrapper.GetPropertyValuesAsync("thumbnailPhoto");
                if (thumbnailPhoto != null && thumbnailPhoto.Length > 0)
                {
                    // Only the first stored value is returned. If that value is not a byte array,
                    // the as-cast gives null, so the caller sees the same result as for a missing
                    // photo.
                    return thumbnailPhoto[0] as byte[];
                }
            }

            return null;
        }

        #endregion
    }
}
