using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using HtmlUtils = Daldalio.Adaxes.Web.Utils.HtmlUtils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// A link that opens the select object page (<see cref="SelectObjectPageUrl"/>) in a dialog
	/// window and raises <see cref="ObjectsSelected"/> when objects are picked there.
	/// </summary>
	/// <remarks>
	/// The page gets the name of the client callback (callbackMethod), the membership direction
	/// (membershipInfo), the LDAP filter (ldapFilter) and the domain (domain), the query string
	/// parameters that the select membership page reads. The client component posts the paths of the
	/// picked objects back, one to a line, as the event argument.
	/// </remarks>
	[ClientScriptComponentType("Daldalio.Adaxes.SelectDirectoryObjectLink")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SelectDirectoryObjectLink.js")]
	public class SelectDirectoryObjectLink : ScriptControlBase, IPostBackEventHandler
	{
		private const string defaultCssClass = "selectObjLink";

		private static readonly object objectsSelectedEventKey = new object();

		/// <summary>
		/// Occurs when objects have been picked in the select object page.
		/// </summary>
		public event EventHandler<DirectoryObjectSelectedEventArgs> ObjectsSelected
		{
			add { Events.AddHandler(objectsSelectedEventKey, value); }
			remove { Events.RemoveHandler(objectsSelectedEventKey, value); }
		}

		/// <summary>
		/// Gets or sets the link text.
		/// </summary>
		public string Text
		{
			get { return ViewStateAccessor.GetValue("Text", string.Empty); }
			set { ViewStateAccessor.SetValue("Text", value); }
		}

		/// <summary>
		/// Gets or sets the URL of the select object page.
		/// </summary>
		[DefaultValue(""), UrlProperty]
		public string SelectObjectPageUrl
		{
			get { return ViewStateAccessor.GetValue("SelectObjectPageUrl", string.Empty); }
			set { ViewStateAccessor.SetValue("SelectObjectPageUrl", value); }
		}

		/// <summary>
		/// Gets or sets the membership direction the select page offers objects for.
		/// </summary>
		public MembershipInfoType MembershipType
		{
			get { return ViewStateAccessor.GetValue("MembershipType", MembershipInfoType.MemberOf); }
			set { ViewStateAccessor.SetValue("MembershipType", value); }
		}

		/// <summary>
		/// Gets or sets an LDAP filter the objects offered must match; empty for none.
		/// </summary>
		public string LdapFilter
		{
			get { return ViewStateAccessor.GetValue("LdapFilter", string.Empty); }
			set { ViewStateAccessor.SetValue("LdapFilter", value); }
		}

		/// <summary>
		/// Gets or sets the domain the select page searches; empty for its default.
		/// </summary>
		public string DomainName
		{
			get { return ViewStateAccessor.GetValue("DomainName", string.Empty); }
			set { ViewStateAccessor.SetValue("DomainName", value); }
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.A; }
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:{}");
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.WriteEncodedText(Text);
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			string callbackName = ClientID + "_objectsSelected";
			NameValueCollection urlParams = new NameValueCollection();
			urlParams.Add("callbackMethod", callbackName);
			urlParams.Add("membershipInfo", UrlBuilder.ConvertEnumToString(MembershipType));
			if (!string.IsNullOrEmpty(LdapFilter))
			{
				urlParams.Add("ldapFilter", LdapFilter);
			}
			if (!string.IsNullOrEmpty(DomainName))
			{
				urlParams.Add("domain", DomainName);
			}

			descriptor.AddProperty("selectObjectPageUrl", UrlBuilder.BuildUrl(ResolveUrl(SelectObjectPageUrl), urlParams));
			descriptor.AddProperty("selectObjectCallbackName", callbackName);
			descriptor.AddProperty("postBackReference", Page.ClientScript.GetPostBackEventReference(this, "{0}"));
		}

		protected virtual void OnObjectsSelected(DirectoryObjectSelectedEventArgs e)
		{
			EventHandler<DirectoryObjectSelectedEventArgs> handler =
				(EventHandler<DirectoryObjectSelectedEventArgs>)Events[objectsSelectedEventKey];
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Raises <see cref="ObjectsSelected"/> with the posted paths, one to a line.
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			string[] paths = (eventArgument ?? string.Empty).Split(
				new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			OnObjectsSelected(new DirectoryObjectSelectedEventArgs(paths));
		}
	}
}
