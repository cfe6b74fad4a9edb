/*
 * Holds the state shared by the section wizard's pages. This covers the mode, the name and
 * description, the hidden-by-default flags, which section types are available, disabled or already
 * present, and the chosen type with its display text.
 */
#region

using System;
using System.Collections.Generic;
using Daldalio.Adaxes.WinForms.Common.Wizard;

#endregion

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection
{
  internal class WizardData
  {
    internal WizardMode Mode { get; set; }

    internal List<Type> ExistSectionsTypes { get; set; }

    internal string ConfigurationType { get; set; }
    
    internal string SectionName { get; set; }
    internal string SectionDescription { get; set; }

    internal bool HiddenByDefaultEnabled { get; set; }
    internal bool HiddenByDefaultChecked { get; set; }

    internal Type[] AvailableSections { get; set; }
    internal Type[] DisabledSections { get; set; }
    internal bool HasExchangeOrUnknown { get; set; }

    internal Type SelectedSectionType = null;
    internal string SelectedSectionDesignation { get; set; }
  }
}
