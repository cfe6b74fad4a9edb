/*
 * Chooses which section field parameter editor fits a directory property: first by name, then by
 * the ADSI syntax that the schema reports for it. HasEditor says whether an editor exists, and
 * Create builds one. Both run the same checks in the same order, so a caller can ask HasEditor
 * before calling Create. HasEditor also applies filters that Create skips: it checks the control
 * type and a short list of excluded boolean properties.
 */
using System;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.BoolParameters;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.UserAccountControl;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams
{
    /// <summary>Implements a factory which services section field parameter editors.</summary>
    internal static class EditorControlFactory
    {
        /// <summary>
        /// Property names are compared ordinally and case-insensitively, so 'UserAccountControl'
        /// and 'useraccountcontrol' both match the special case below.
        /// </summary>
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

        /// <summary>Create a new editor corresponding for the specified type-property pair.</summary>
        /// <exception cref="ArgumentNullException"><paramref name="schema" /> or <paramref name="propertyName" /> is null.</exception>
        internal static AbstractSectionFieldParamsEditor Create(IAdmServiceSchema schema, string propertyName, WebInterfaceObjectControlType objectControlType)
        {
            if (schema == null) {
                throw new ArgumentNullException(nameof(schema));
            }

            if (propertyName == null) {
                throw new ArgumentNullException(nameof(propertyName));
            }

            // userAccountControl is matched by name before the schema is read, so it gets its own
            // editor even when the schema lookup would fail.
            if ("userAccountControl".Equals(propertyName, oic)) {
                return new UserAccountControlEditorView();
            }

            // Any exception from looking up the property or reading its syntax is swallowed, and
            // control falls through to the null return, the same as for a syntax with no editor.
            try {
                var property = AdsiSchemaHelper.GetPropertyByName(schema, propertyName);
                var adsType = AdsiSchemaHelper.GetPropertyAdsType(property);
                switch (adsType) {
                    case ADSTYPEENUM.ADSTYPE_DN_STRING:
                        return new DnStringEditorView();

                    case ADSTYPEENUM.ADSTYPE_BOOLEAN:
                        return new BoolParametersEditorView();
                }
            }
            catch {
            }

            // Null means no editor, for example for an unknown property or a syntax other than DN
            // string or boolean, so callers must check for it.
            return null;
        }

        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// HasEditor never reports an editor for the boolean properties listed here, compared
        /// case-insensitively through cmp; Create does not read this list.
        /// </summary>
        private static readonly string[] boolDisabledEditors = new[] {
            "adm-ProtectedFromDeletion",
        };

        /// <summary>Determines whether property with specified name has editor.</summary>
        /// <exception cref="ArgumentNullException"><paramref name="propertyName" /> is null.</exception>
        internal static bool HasEditor(IAdmServiceSchema schema, string propertyName, WebInterfaceObjectControlType objectControlType)
        {
            // Unlike Create, a null schema gives false here instead of an exception.
            if (schema == null) {
                return false;
            }

            if (propertyName == null) {
                throw new ArgumentNullException(nameof(propertyName));
            }

            if ("userAccountControl".Equals(propertyName, oic)) {
                return true;
            }

            try {
                var property = AdsiSchemaHelper.GetPropertyByName(schema, propertyName);
                var adsType = AdsiSchemaHelper.GetPropertyAdsType(property);
                switch (adsType) {
                    case ADSTYPEENUM.ADSTYPE_DN_STRING:
                        // DN-string properties have an editor in every control type except Viewer.
                        return (objectControlType != WebInterfaceObjectControlType.Viewer);

                    case ADSTYPEENUM.ADSTYPE_BOOLEAN:
                        // A boolean property needs both conditions to get an editor: it is not in
                        // boolDisabledEditors, and the control type is not Viewer.
                        return !boolDisabledEditors.Contains(propertyName, cmp) && (objectControlType != WebInterfaceObjectControlType.Viewer);
                }
            }
            catch {
            }

            // A failed lookup or any other syntax means no editor.
            return false;
        }
    }
}
