/*
 * Form for creating a user or inetOrgPerson object. The base class asks IsObjectTypeSupported
 * which types it handles, and InitLocalizationResources picks the heading and page title by
 * NewObjectType. OnInit hooks the password template editor so that, when the form collects values,
 * the typed password is supplied as the unicodePwd attribute.
 */
using System;
using System.Globalization;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	public class UserCreator : DirectoryObjectCreator
	{
		protected Localize CreateUserLocalize;
		protected DirectoryObjectFormView MV;
		protected TemplatePropertyEditor PasswordEditor;

		protected override DirectoryObjectFormView FormView
		{
			get { return MV; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			PasswordEditor.RetrieveValues += new EventHandler<RetrieveValuesEventArgs>(PasswordEditor_RetrieveValues);
		}


		protected override bool IsObjectTypeSupported(string objectType)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

			// The match ignores case, so "User" and "INETORGPERSON" also pass; any other type,
			// such as "contact", returns false.
			return
				StringComparer.OrdinalIgnoreCase.Equals(objectType, "user") ||
				StringComparer.OrdinalIgnoreCase.Equals(objectType, "inetOrgPerson");
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();
			string objectTypeName;
			// Any NewObjectType other than inetOrgPerson, including user, falls to the user texts.
			if (StringComparer.OrdinalIgnoreCase.Equals("inetOrgPerson", NewObjectType))
			{
				objectTypeName = (string)GetLocalResourceObject("CreateInetOrgPerson");
				CreateUserLocalize.Text = (string)GetLocalResourceObject("CreateNewInetOrgPerson");
			}
			else
			{
				objectTypeName = (string)GetLocalResourceObject("CreateUser");
				CreateUserLocalize.Text = (string)GetLocalResourceObject("CreateNewUser");
			}
			Page.Title = string.Format(CultureInfo.CurrentCulture, Resources.Strings.TitleTemplate, objectTypeName);
		}


		void PasswordEditor_RetrieveValues(object sender, RetrieveValuesEventArgs e)
		{
			TextBox passwordTextBox = (TextBox)PasswordEditor.FindControl("PasswordTextBox");
			// Stores a one-element array under "unicodePwd", replacing any value already there;
			// the template must contain a TextBox with ID PasswordTextBox, otherwise the cast or
			// the Text read throws.
			e.Values["unicodePwd"] = new object[]{AdsiConvert.ConvertPasswordToUnicodePwd(passwordTextBox.Text)};
		}
	}
}
