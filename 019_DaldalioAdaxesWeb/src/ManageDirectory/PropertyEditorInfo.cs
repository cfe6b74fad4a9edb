/*
 * Holds what a property editor needs for one property: a name and schema info fixed at
 * construction, an editable flag and an optional property pattern set later, and a value list.
 * Whether the property is required is derived from both the schema and the pattern.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Stores property information to be represented by property editor.
    /// </summary>
    public class PropertyEditorInfo
    {
        private bool editable;
        private readonly string name;
        private readonly PropertySchemaInfo schemaInfo;
        
        private PropertyPatternInfo propertyPatternInfo;
        private List<object> values;

        public PropertyEditorInfo(string name, PropertySchemaInfo schemaInfo)
        {
            ExceptionHelper.FormatMessage(name, "name");
            // A null schema is rejected here, which is what lets Required read SchemaInfo without
            // a null check.
            if (schemaInfo == null)
                throw new ArgumentNullException("schemaInfo");
            
            this.name = name;
            this.schemaInfo = schemaInfo;
        }

        public bool Editable
        {
            get { return editable; }
            set { editable = value; }
        }

        public string Name
        {
            get { return name; }
        }

        public PropertySchemaInfo SchemaInfo
        {
            get { return schemaInfo; }
        }

        public PropertyPatternInfo PropertyPatternInfo
        {
            get { return propertyPatternInfo; }
            set { propertyPatternInfo = value; }
        }

        public bool Required
        {
            // Either source can make the property required; with no pattern attached, only the
            // schema decides.
            get { return SchemaInfo.Required || (propertyPatternInfo != null && propertyPatternInfo.Required); }
        }

        public IList<object> Values
        {
            get
            {
                // The list is created on first read and reused after that, so Values is never null
                // and callers fill it in place.
                if (values == null)
                {
                    values = new List<object>();
                }

                return values;
            }
        }

    };
}
