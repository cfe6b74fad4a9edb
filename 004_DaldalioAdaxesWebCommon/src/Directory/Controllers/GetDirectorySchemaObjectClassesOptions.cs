namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    /// <summary>
    /// A flags enum, so values combine with bitwise OR. None asks only for the classes themselves.
    /// </summary>
    [System.Flags]
    public enum GetDirectorySchemaObjectClassesOptions
    {
        None         = 0x00,
        Properties   = 0x01     /* Indicates that object properties must be retrieved */
    }
}
