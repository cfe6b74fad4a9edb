/*
 * Pairs a property name with the directory values it should start with. Both are declared
 * non-nullable but start null.
 */
namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;
    using Adsi;
    using Interop.Adsi;

    [Serializable]
    public class PropertyInitialValuesDto
    {
        public string PropertyName { get; set; } = null!;

        public Models.Directory.DirectoryValueDto[] Values { get; set; } = null!;
    }
}
