/*
 * Serves a test page that lists sample SPML requests, loads the chosen sample into an editable
 * form, posts it to the service endpoint and shows the reply. A sample is chosen by a link whose
 * query string is just the file name. OnLoad resolves that name inside the samples folder, fills
 * the form on first load and then binds the nested group and request repeaters. On postback the
 * send button handler runs after OnLoad, so it posts whatever the user has edited, with the chosen
 * credentials and headers. Errors the page does not handle are logged and passed to Error.aspx.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using Resources;
using Daldalio.Adaxes.SpmlWebService.Common;
using Daldalio.Adaxes.SpmlWebService.Configuration;

namespace Daldalio.Adaxes.SpmlWebService
{
	public class Default : Page
	{
		#region Private fields
		
		/// <summary>
		/// Folder under the physical application root that every sample file must resolve into.
		/// </summary>
		private const string sampleRequestsFolderName = "SampleRequests";
		/// <summary>
		/// Handler name appended to the application URL to form the default service address.
		/// </summary>
		private const string spmlServiceHandlerUrlName = "SpmlProvider.ashx";
		/// <summary>
		/// Filled on first use by the SampleSpmlRequestContainer property, so the sample list file
		/// is read at most once per page instance.
		/// </summary>
		private SampleSpmlRequestContainer sampleSpmlRequestContainer;
		/// <summary>
		/// Set from the first query-string value in OnLoad; it stays null when the page is opened
		/// without a query string.
		/// </summary>
		private string selectedRequestFileName;
		
		#endregion

		#region Constructors & Destructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public Default()
		{
		}

		#endregion

		#region Protected members

		#region Protected fields

		protected Panel RequestListPanel;
		protected Repeater GroupsRepeater;
		protected Panel ErrorPanel;
		protected Panel ErrorMessagesPanel;
		protected Panel FormPanel;
		protected TextBox ServiceUrlTextBox;
		protected TextBox SpmlRequestTextBox;

		protected Panel MorePanel;

		protected TextBox SoapActionTextBox;
		protected RadioButton DoNotAuthRadioBtn;
		protected RadioButton CurrentUserAuthRadioBtn;
		protected RadioButton CustomAuthRadioBtn;
		protected TextBox UserNameTextBox;
		protected RequiredFieldValidator UserNameRequiredValidator;
		protected TextBox PasswordTextBox;

		protected HiddenField MorePanelIsVisibleState;
		protected HyperLink MoreLessLink;

		protected Button SendRequestButton;
		protected Button CancelButton;

		protected Panel ResponsePanel;
		protected TextBox SpmlResponseTextBox;

		protected HyperLink ProductNameLink;

		#endregion Protected fields

		#region Protected Methods

		#region Overrides

		/// <summary>
		/// Overrides Page.OnInit method to implement event handlers.
		/// </summary>
        protected override void OnInit(EventArgs e)
		{
            base.OnInit(e);
			// Handlers are attached in OnInit so they exist before postback events are raised; the
			// button clicks fire only after OnLoad has rebuilt the form.
			this.GroupsRepeater.ItemCreated += this.GroupsRepeater_ItemCreated;
			this.GroupsRepeater.ItemDataBound += GroupsRepeater_ItemDataBound;
			this.SendRequestButton.Click += this.SendRequestButton_Click;
			this.CancelButton.Click += this.CancelButton_Click;
        }

        /// <summary>
        /// Overrides Page.OnLoad method.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
			this.ProductNameLink.Text = AdaxesEnvironment.GetProductNameAndVersion(true, true);

            // Request links are built as "~/Default.aspx?" plus the encoded file name, which is a
            // value with no key, so it is read by index: for "Default.aspx?a.xml", QueryString[0]
            // is "a.xml".
            if (this.Request.QueryString.Count > 0)
            {
                this.selectedRequestFileName = this.Request.QueryString[0];
            }

			string selectedFileFullPath = null;
			if (!string.IsNullOrEmpty(this.SelectedRequestFileName))
			{
				selectedFileFullPath = this.GetSelectedFileFullPath();
			}
			// A null path means no sample was chosen, or the name did not resolve to an existing
			// file in the samples folder; the form is still shown, just without preloaded text.
			this.DisplaySendRequestForm(selectedFileFullPath);
			this.DisplayListOfRequests();
		}

		/// <summary>
		/// Overrides Page.OnError method.
		/// </summary>
		protected override void OnError(EventArgs e)
		{
            base.OnError(e);

			Exception ex = this.Server.GetLastError();
			// Clearing the error keeps ASP.NET from rendering its own error page, leaving
			// Error.aspx to report it.
			this.Server.ClearError();

			FatalErrorException error = ex as FatalErrorException;
			// Exceptions of other types are wrapped, so the logger and the error page receive a
			// FatalErrorException that keeps the original as its inner exception.
			if (error == null)
			{
				error = new FatalErrorException(UIStrings.UnhandledException, ex);
			}
			Logger.Log(MessageType.Error, error);
			this.Context.AddError(error);
			this.Server.Transfer("~/Error.aspx");
		}

		#endregion Overrides

		#endregion Protected Methods

		#region Protected properties

		/// <summary>
		/// The currently selected request file name.
		/// </summary>
		protected string SelectedRequestFileName
		{
			get
			{
				return this.selectedRequestFileName;
			}
		}

		#endregion Protected properties
		
		#endregion Protected members

		#region Private members

		#region Private methods

		private SampleSpmlRequestContainer SampleSpmlRequestContainer
		{
			get
			{
				if (this.sampleSpmlRequestContainer == null)
				{
					// The file name comes from configuration and is taken relative to the physical
					// application root.
					string configFilePath = Path.Combine(this.Context.Request.PhysicalApplicationPath,
						SpmlWebServiceConfigurationSection.ReadOnlyInstance.SampleSpmlRequestsFile);
					this.sampleSpmlRequestContainer = SampleSpmlRequestContainer.Deserialize(configFilePath);
				}

				return this.sampleSpmlRequestContainer;
			}
		}

		private void DisplayListOfRequests()
		{
			this.RequestListPanel.Visible = true;

			// Binding is nested: each group item's ItemDataBound binds that group's own requests
			// repeater.
			this.GroupsRepeater.DataSource = this.SampleSpmlRequestContainer.Groups;
			this.GroupsRepeater.DataBind();
		}
		
		private void DisplaySendRequestForm(string selectedFileFullPath)
		{
			this.FormPanel.Visible = true;

			// The hidden field carries the expanded or collapsed state across postbacks. "0" means
			// collapsed; any other value, including an empty one on first load, shows the panel
			// with a Less link.
			if (this.MorePanelIsVisibleState.Value == "0")
			{
				this.MorePanel.Style[HtmlTextWriterStyle.Display] = "none";
				this.MoreLessLink.Text = HttpUtility.HtmlEncode(UIStrings.More);
				this.MoreLessLink.CssClass = this.MoreLessLink.CssClass + " activate-more";
			}
			else
			{
				this.MoreLessLink.Text = HttpUtility.HtmlEncode(UIStrings.Less);
				this.MoreLessLink.CssClass = this.MoreLessLink.CssClass + " activate-less";
			}

			this.CurrentUserAuthRadioBtn.Text = string.Format(CultureInfo.CurrentCulture,
				UIStrings.AuthAsCurrentUserTemplate, this.Context.User.Identity.Name);

			// Checked holds the posted value at this point. The user name is therefore required,
			// and the credential boxes editable, only when custom credentials are chosen;
			// otherwise the validator would make Page.IsValid block sending.
			this.UserNameRequiredValidator.Enabled = this.CustomAuthRadioBtn.Checked;
			this.UserNameTextBox.Enabled = this.CustomAuthRadioBtn.Checked;
			this.PasswordTextBox.Enabled = this.CustomAuthRadioBtn.Checked;

			// The URL and request text are set only on first load, so edits that are posted back
			// are kept.
			if (!this.IsPostBack)
			{
				this.ServiceUrlTextBox.Text =
					this.Request.Url.GetLeftPart(UriPartial.Authority) +
					this.Request.ApplicationPath + "/" +
					spmlServiceHandlerUrlName;

				if (selectedFileFullPath != null)
				{
					StreamReader reader = new StreamReader(selectedFileFullPath, Encoding.UTF8);
					using (reader)
					{
						this.SpmlRequestTextBox.Text = reader.ReadToEnd();
						// The sample file is used as a composite format string. {0} becomes the
						// configured LDAP domain name, or "all domains" when the LDAP provider is
						// disabled, so any literal braces in a sample must be written doubled.
						if (!SpmlWebServiceConfigurationSection.ReadOnlyInstance.LdapProvider.Disabled)
						{
							this.SpmlRequestTextBox.Text = string.Format(CultureInfo.InvariantCulture,
								this.SpmlRequestTextBox.Text,
								SpmlWebServiceConfigurationSection.ReadOnlyInstance.LdapProvider.DomainName);
						}
						else
						{
							this.SpmlRequestTextBox.Text = string.Format(CultureInfo.InvariantCulture,
								this.SpmlRequestTextBox.Text, "all domains");
						}
					}
				}

				this.CurrentUserAuthRadioBtn.Checked = true;
			}

			if (string.IsNullOrEmpty(this.SpmlRequestTextBox.Text))
			{
				// The marker class is added on each load while the request box is empty.
				this.SpmlRequestTextBox.CssClass = this.SpmlRequestTextBox.CssClass + " is-empty";
			}
        }

        private void DisplayErrorMessage(string message)
		{
			// Each message is added as a separate label, so several errors in one request all
			// show.
			this.ErrorPanel.Visible = true;

			Label label = new Label();
			label.Text = message;

			this.ErrorMessagesPanel.Controls.Add(label);
		}
		
		/// <summary>
		/// Returns the full path of the chosen sample, or null when it lies outside the samples
		/// folder, does not exist or cannot be accessed.
		/// </summary>
		private string GetSelectedFileFullPath()
		{
			try
			{
				string requestsFolderPath = Path.Combine(
					this.Request.PhysicalApplicationPath, sampleRequestsFolderName);
				string selectedFilePath = Path.Combine(
					requestsFolderPath, this.SelectedRequestFileName);

				// prevent referencing files outside the requests folder
				selectedFilePath = Path.GetFullPath(selectedFilePath);
				// The prefix test runs on the resolved path, so a name such as "..\x.xml" resolves
				// to the application root and fails it; the test ignores case, as Windows paths
				// do.
				if (!selectedFilePath.StartsWith(requestsFolderPath, StringComparison.OrdinalIgnoreCase))
				{
					return null;
				}

				// check existance
				if (!File.Exists(selectedFilePath))
				{
					return null;
				}

				return selectedFilePath;
			}
			catch (System.Security.SecurityException)
			{
				// not enough rights for accessing the file
				// may occur in Medium-trust scripting environment
				return null;
			}
			catch (IOException)
			{
				return null;
			}
		}
	
		private List<object> GetSpmlRequestListDataSource()
		{
			string selectedRequestFileName = this.SelectedRequestFileName;
			List<object> result = new List<object>();

			if (string.IsNullOrEmpty(selectedRequestFileName))
			{
				result.Add(new OptionDataItem(true, string.Empty, UIStrings.SelectSpmlRequest));
			}

			foreach (SampleSpmlRequestGroup group in this.SampleSpmlRequestContainer.Groups)
			{
				OptionGroupDataItem groupOption = new OptionGroupDataItem(group.Name);
				result.Add(groupOption);

				foreach (SampleSpmlRequest file in group.Requests)
				{
					bool isSelected = StringComparer.OrdinalIgnoreCase.Equals(file.FileName, selectedRequestFileName);
					groupOption.Options.Add(new OptionDataItem(isSelected, file.FileName, file.Name));
				}
			}

			return result;
		}


		#endregion Private methods

		#region Private event handlers

		private void GroupsRepeater_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			// ItemCreated fires before ItemDataBound for the same item, so the inner repeater has
			// its handler before GroupsRepeater_ItemDataBound calls DataBind on it. Items without
			// a RequestsRepeater, such as a header or footer, are skipped.
			Repeater requestsRepeater = (Repeater)e.Item.FindControl("RequestsRepeater");
			if (requestsRepeater == null)
			{
				return;
			}

			requestsRepeater.ItemDataBound += this.RequestsRepeater_ItemDataBound;
		}

		private static void GroupsRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			Repeater requestsRepeater = (Repeater)e.Item.FindControl("RequestsRepeater");
			if (requestsRepeater == null)
			{
				return;
			}

			// DataItem is set only during binding, which is why the inner data source is assigned
			// here and not in ItemCreated.
			SampleSpmlRequestGroup group = (SampleSpmlRequestGroup)e.Item.DataItem;
			requestsRepeater.DataSource = group.Requests;
			requestsRepeater.DataBind();
		}

		private void RequestsRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			var request = (SampleSpmlRequest)e.Item.DataItem;

			// The active item is matched by file name, ignoring case.
			if (!string.IsNullOrEmpty(this.SelectedRequestFileName) &&
				StringComparer.OrdinalIgnoreCase.Equals(request.FileName, this.SelectedRequestFileName))
			{
				HtmlGenericControl tag = (HtmlGenericControl)e.Item.FindControl("RequestLinkItem");
				if (tag != null)
				{
					tag.Attributes["class"] += " list-box-item-active";
				}
			}

			var requestLink = (HyperLink)e.Item.FindControl("RequestLink");
			if (requestLink == null)
			{
				return;
			}

			// Encoding keeps the name as a single key-less query value, which OnLoad reads back by
			// index.
			requestLink.NavigateUrl =
				"~/Default.aspx?" + HttpUtility.UrlEncode(request.FileName);
		}

		private void SendRequestButton_Click(Object sender, EventArgs args)
		{
			// Validation fails when custom credentials are chosen without a user name.
			if (!this.Page.IsValid)
			{
				return;
			}

			using (WebClient client = new WebClient())
			{
				// With the no-authentication option neither branch applies, and the client sends
				// no credentials.
				if (this.CurrentUserAuthRadioBtn.Checked)
				{
					client.UseDefaultCredentials = true;
				}
				else if (this.CustomAuthRadioBtn.Checked)
				{
					client.Credentials = new NetworkCredential(this.UserNameTextBox.Text, this.PasswordTextBox.Text);
				}

				client.Headers.Add(HttpRequestHeader.ContentType, "text/xml;charset=utf-8");
				if (!string.IsNullOrEmpty(this.SoapActionTextBox.Text))
				{
					client.Headers.Add("SOAPAction", this.SoapActionTextBox.Text);
				}

				try
				{
					// UploadString posts the request text as the body. Any failure, such as a
					// network error or an HTTP error status, appears as its message in the error
					// panel instead of a response.
					string response =
						client.UploadString(this.ServiceUrlTextBox.Text, this.SpmlRequestTextBox.Text);
					this.ResponsePanel.Visible = true;
					this.SpmlResponseTextBox.Text = AddIndents(response);
				}
				catch (Exception ex)
				{
					this.DisplayErrorMessage(ex.Message);
				}
			}
		}

		/// <summary>
		/// Reformats an XML reply with indentation and returns text that is not well-formed XML
		/// unchanged. Example: "&lt;a&gt;&lt;b/&gt;&lt;/a&gt;" comes back with &lt;b/&gt; on its
		/// own indented line.
		/// </summary>
		private static string AddIndents(string response)
		{
			try
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					using (StringReader stringReader = new StringReader(response))
					{
						XmlWriterSettings settings = new XmlWriterSettings();
						settings.Indent = true;
						using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, settings))
						{
							using (XmlReader xmlReader = XmlReader.Create(stringReader))
							{
								// MoveToContent skips the declaration and leading whitespace, so
								// WriteNode copies the root element and its subtree.
								xmlReader.MoveToContent();
								xmlWriter.WriteNode(xmlReader, true);
							}
						}

						// The writer has been disposed by this point, so its output is flushed
						// into the stream; the bytes are decoded as UTF-8, the writer's default
						// encoding.
						return Encoding.UTF8.GetString(memoryStream.ToArray());
					}
				}
			}
			catch (XmlException)
			{
				return response;
			}
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			// Redirecting to the bare page drops the query string and posted state, which gives an
			// empty form.
			this.Response.Redirect("~/Default.aspx");
		}

		#endregion Private event handlers

		/// <summary>
		/// A named group whose options list starts empty and is filled through Options.
		/// </summary>
		protected class OptionGroupDataItem
		{
			private readonly string name;
			private readonly List<OptionDataItem> options;

			public OptionGroupDataItem(string name)
			{
				this.name = name;
				this.options = new List<OptionDataItem>();
			}

			public string Name
			{
				get
				{
					return this.name;
				}
			}

			public IList<OptionDataItem> Options
			{
				get
				{
					return this.options;
				}
			}
		}

		/// <summary>
		/// An immutable value and display text for one option, with a selected flag.
		/// </summary>
		protected class OptionDataItem
		{
			readonly bool selected;
			readonly string value;
			readonly string text;

			public OptionDataItem(bool selected, string value, string text)
			{
				this.selected = selected;
				this.value = value;
				this.text = text;
			}

			public bool Selected
			{
				get
				{
					return this.selected;
				}
			}

			public string Value
			{
				get
				{
					return this.value;
				}
			}

			public string Text
			{
				get
				{
					return this.text;
				}
			}
		}

		#endregion Private members
	}
}
