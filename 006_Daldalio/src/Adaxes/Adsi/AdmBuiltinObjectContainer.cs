/*
 * Represents a directory object of type adm-BuiltinObjectContainer that can restore its built-in
 * child objects, either all at once or one from a given source path. Both restore methods hand the
 * work to AdmBuiltinObjectContainerHelper and pass this object as the destination. ObjectTypeInfo
 * and CreatePipelinedObject both point to the pipelined twin, AdmBuiltinObjectContainerPipelined.
 */
namespace Daldalio.Adaxes.Adsi
{
    using Daldalio.Adaxes.Adsi.Metadata;
    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
    using Daldalio.Adaxes.Utils;

    [DirectoryObjectType("adm-BuiltinObjectContainer")]
    public class AdmBuiltinObjectContainer : AdmContainer, IAdmBuiltinObjectContainer
    {
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof(AdmBuiltinObjectContainerPipelined), typeof(IAdmBuiltinObjectContainer));

        public AdmBuiltinObjectContainer()
        { }

        public AdmBuiltinObjectContainer(AdmObjectInfo objectInfo, AdmSearchResult entry) : base(objectInfo, entry)
        { }

        public void RestoreBuiltinObjects()
        {
            AdmBuiltinObjectContainerHelper.RestoreBuiltinObjects(this);
        }

        public object RestoreBuiltinObject(string sourcePath)
        {
            // A null or empty path is rejected here, before the helper tries to bind to it.
            ExceptionHelper.ThrowIfNullOrEmpty(sourcePath, "sourcePath");
            return AdmBuiltinObjectContainerHelper.RestoreBuiltinObject(this, sourcePath);
        }

        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get
            {
                return objectTypeInfo;
            }
        }

        protected override void CreateObject(WritePropertiesContext writePropertiesContext)
        {
            base.CreateObject(writePropertiesContext);
            // The ID check runs after the base class has created the object, so it acts on the
            // newly created entry.
            Daldalio.Adaxes.Backend.ConfigurationObjectIdHelper.EnsureConfigObjectHasObjectId(this);
        }

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmBuiltinObjectContainerPipelined(this);
        }
    }
}
