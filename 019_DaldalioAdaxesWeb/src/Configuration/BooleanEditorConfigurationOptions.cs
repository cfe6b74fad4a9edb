/*
 * Reads a boolean editor's mode from "boolParameters", falling back to DropDown, along with
 * optional custom true and false texts. All three are exposed read-only.
 */
using System.Configuration;

using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.Configuration
{
   public class BooleanEditorConfigurationOptions : ValueEditorConfigurationOptions
   {
      BooleanEditorMode editorMode;
      string customTrueText;
      string customFalseText;

      public BooleanEditorConfigurationOptions(KeyValueConfigurationCollection parameters)
      {
         editorMode = GetEnumValue<BooleanEditorMode>(
            "boolParameters",
            parameters,
            BooleanEditorMode.DropDown
         );

         // This is null only when the entry is missing. An entry that is present returns its value
         // as is, even when that value is empty.
         customTrueText = GetStringValue("customTrueText", parameters, null);
         customFalseText = GetStringValue("customFalseText", parameters, null);
      }

      public BooleanEditorMode EditorMode
      {
         get { return editorMode; }
      }

      public string CustomTrueText
      {
         get { return customTrueText; }
      }
      public string CustomFalseText
      {
         get { return customFalseText; }
      }
   }
}
