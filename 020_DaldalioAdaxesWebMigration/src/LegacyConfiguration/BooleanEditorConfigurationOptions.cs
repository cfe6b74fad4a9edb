/*
 * Reads a boolean editor's settings from a key/value parameter collection once, in the
 * constructor, and exposes them read-only. These are the display mode from "boolParameters" and
 * optional custom texts for true and false.
 */
namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    using System.Configuration;
    using Daldalio.Adaxes.Web;

    public class BooleanEditorConfigurationOptions : ValueEditorConfigurationOptions
    {
        private BooleanEditorMode editorMode;

        private string customTrueText;

        private string customFalseText;

        public BooleanEditorConfigurationOptions(KeyValueConfigurationCollection parameters)
        {
            this.editorMode = GetEnumValue<BooleanEditorMode>("boolParameters", parameters, BooleanEditorMode.DropDown);
            // Both texts get null as the last argument, so an absent entry can leave them null
            // rather than empty, and callers must handle that.
            this.customTrueText = GetStringValue("customTrueText", parameters, null);
            this.customFalseText = GetStringValue("customFalseText", parameters, null);
        }

        public BooleanEditorMode EditorMode
        {
            get
            {
                return this.editorMode;
            }
        }

        public string CustomTrueText
        {
            get
            {
                return this.customTrueText;
            }
        }

        public string CustomFalseText
        {
            get
            {
                return this.customFalseText;
            }
        }
    }
}
