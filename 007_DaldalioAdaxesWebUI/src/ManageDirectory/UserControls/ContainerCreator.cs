/*
 * Creates container objects: it accepts only the container type, sets a localized page title and
 * gives the base creator its form view.
 */
using System;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public

	class ContainerCreator :

		DirectoryObjectCreator
	{
		protected override
		DirectoryObjectFormView FormView
		{
			get { return MainView; }
		}

		/// <summary>
		/// Only null throws ArgumentNullException, while an empty string simply returns false. The
		/// match ignores case, so "Container" returns true.
		/// </summary>
		protected override
		Boolean IsObjectTypeSupported(String objectType)
		{
			if (objectType == null)
			{
				throw new ArgumentNullException("objectType");
			}

			return StringComparer.OrdinalIgnoreCase.Equals(objectType,
				"container");
		}

		protected override
		void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			Page.Title = String.Format(System.Globalization.
				CultureInfo.CurrentCulture,
					Strings.TitleTemplate,
					ManageDirectoryStrings.CreateContainer);
		}

		protected DirectoryObjectFormView MainView;
		protected DirectoryObjectFormViewSection GeneralSection;
	}
}
