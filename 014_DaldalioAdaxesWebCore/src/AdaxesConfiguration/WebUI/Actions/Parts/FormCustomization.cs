/*
 * Extends ViewCustomization with a read-only list of predefined fields. The base constructor runs
 * first, so its override-and-view check applies before the list is built.
 */
using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public class FormCustomization : ViewCustomization
    {
        private ReadOnlyCollection<PredefinedField> predefinedFields;

        public FormCustomization(bool overrideDefaults,
                                 [CanBeNull]DirectoryObjectView customizedView,
                                 [CanBeNull]PredefinedField[] predefinedFields)
            : base(overrideDefaults, customizedView)
        {
            // A null array becomes an empty collection; a non-null array is wrapped rather than
            // copied, so later writes to its elements show through.
            this.predefinedFields = new ReadOnlyCollection<PredefinedField>(predefinedFields ?? Array.Empty<PredefinedField>());
        }

        [NotNull]
        public ReadOnlyCollection<PredefinedField> PredefinedFields => predefinedFields;
    }
}
