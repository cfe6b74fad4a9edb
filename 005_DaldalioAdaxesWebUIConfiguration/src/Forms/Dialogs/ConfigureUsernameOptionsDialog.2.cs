/*
 * Edits one web interface's sign-in options for usernames typed without a domain: an optional
 * default domain, an ordered list of username properties, and optional example text.
 * UpdateData(false) fills the controls from the settings object and UpdateData(true) writes them
 * back; both end in UpdateControls, which enables controls from the check boxes and the current
 * list entry. The property list is a SortableList of PropListItem bound through unamePropsSource,
 * and its order is carried by OrderNo. Entries named in AlwaysUsernameProperties are read-only and
 * cannot be moved or removed. The three "apply to all" handlers copy the current values into every
 * configuration's sign-in settings and save each one.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
	public class ConfigureUsernameOptionsDialog : ConfigurationSettingsBaseForm
	{
		/// <summary>
		/// Settings being edited; its ConfigurationType selects the schema and the service used
		/// here.
		/// </summary>
		private readonly WebInterfaceSigninSettings _settings;

		/// <summary>
		/// Stays null when the schema cannot be fetched; it is still handed to AddPropertyDialog.
		/// </summary>
		IAdmServiceSchema _schema;

		/// <summary>
		/// List position restored after the list is rebuilt; it starts at 0 and is only ever
		/// lowered, never raised.
		/// </summary>
		int _fallbackPos;
		/// <summary>
		/// Names of the service's managed domains, or an empty list when no service is returned.
		/// </summary>
		List<string> _defaultDomains;

		private System.ComponentModel.IContainer components;

		private Controls.ButtonsOkCancelApplyControl buttonsControl;
		private GroupBox DomainlessUsernameGBox;
		private CheckBox defaultDomainCheck;
		private Label domainlessUsernamePrompt;

		private Label defaultDomainLabel;
		private ComboBox defaultDomainCombo;
		private Button defaultDomainApplyToAllWebButton;

		private GroupBox usernamePropertyGBox;
		private Label usernamePropertyPrompt;
		private Panel gap01;
		private Label usernamePropertyLabel;
		private Button removePropertyButton;
		private Button addPropertyButton;
		private Button downPropertyButton;
		private Button upPropertyButton;
		private ListBox propertiesLBox;
		private Button usernamePropertyApplyToAllWebButton;
		private Panel panel2;
		private GroupBox exampleTextGBox;
		private Label hintExampleTextLabel;
		private CheckBox exampleTextCheck;
		private Label customExampleTextLabel;
		private TextBox examleTextEdit;
		private Button exampleTextApplyToAllWebButton;
		private ImageList imageList;
		private BindingSource unamePropsSource;

		/// <summary>
		/// InitializeComponent must run first, because InternalInitialization fills the controls it
		/// creates.
		/// </summary>
		internal ConfigureUsernameOptionsDialog(WebInterfaceSigninSettings settings)
		{
			InitializeComponent();

			_settings = settings;
			InternalInitialization();
		}

		void InternalInitialization()
		{
			_schema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(_settings.ConfigurationType);

			IAdmService service = WebInterfaceConfigurationManager.Instance.GetService(_settings.ConfigurationType);
			_defaultDomains = service == null
				? new List<string>()
				: service.GetManagedDomains().Cast<IAdmManagedDomainInfo>().Select(d => d.Name).ToList();

			// Only a missing schema produces the warning; the domain list still comes from the
			// service, so it can be filled even then.
			if (_schema == null)
			{
				string msg = string.Format(Strings.FailedToGetADDomainsErrorMessage);
				MessageBox.Show(msg,
					Text, MessageBoxButtons.OK,
					MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
					MainForm.CurrentCultureMessageBoxOptions);
			}

			UpdateData(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseChangeHandlerToInputControls(this);

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		protected override bool SaveSettings()
		{
			return WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(_settings, null);
		}

		protected override void LoadSettings()
		{
			_settings.Load();
		}

		/// <summary>
		/// Saving copies the domain, property and example-text controls into _settings in that
		/// order; loading does the reverse.
		/// </summary>
		protected override void UpdateData(bool save)
		{
			if (save)
			{
				GetDefaultDomainData();
				GetUnamePropsData();
				GetExampleTextData();
			}
			else
			{
				SetDefaultDomainControls();
				SetUnamePropsControls();
				SetExampleTextControls();
			}

			UpdateControls();
		}

		void GetDefaultDomainData()
		{
			_settings.DefaultDomainEnabled = defaultDomainCheck.Checked;

			_settings.DefaultDomain = defaultDomainCombo.Text;
		}

		void GetUnamePropsData()
		{
			ICollection<string> props = GetUnamePropsDataFromControls();

			// The stored list is replaced entirely: each name becomes a new property-settings
			// object with only its Name set, saved before it is added.
			_settings.UsernameProperties.Clear();

			foreach (string prop in props)
			{
				var uProp = new WebInterfacePropertySettings(_settings.ConfigurationType);
				uProp.Name = prop;
				uProp.Save();

				_settings.UsernameProperties.Add(uProp);
			}
		}

		void GetExampleTextData()
		{
			_settings.ExampleTextEnabled = exampleTextCheck.Checked;

			_settings.ExampleText = examleTextEdit.Text;
		}

		void SetDefaultDomainControls()
		{
			defaultDomainCheck.Checked = _settings.DefaultDomainEnabled;

			// The combo is a DropDownList, so a value can only be shown if it is an item. A stored
			// domain that is not among the managed domains is inserted first. Example: managed a,
			// b and stored "c" gives items c, a, b and index 0.
			defaultDomainCombo.Items.Clear();
			object[] items = _defaultDomains.Cast<object>().ToArray();
			if (_defaultDomains.Count > 0)
			{
				defaultDomainCombo.Items.AddRange(items);
			}

			int index = defaultDomainCombo.Items.IndexOf(_settings.DefaultDomain);

			string defaultDomain = (_settings.DefaultDomain ?? "").Trim();
			// A blank or whitespace-only stored domain that matches no item leaves nothing
			// selected.
			if (index < 0 && !string.IsNullOrEmpty(defaultDomain))
			{
				defaultDomainCombo.Items.Insert(0, defaultDomain);

				index = 0;
			}

			if (index >= 0)
			{
				defaultDomainCombo.SelectedIndex = index;
			}
		}

		void SetUnamePropsControls()
		{
			propertiesLBox.SuspendLayout();

			var list = new SortableList<PropListItem>();
			// Read-only entries get OrderNo pushed past the list size so they sort last. Example:
			// X, A (always), Y with count 3 gives X=0, A=3+2=5, Y=2, so the order is X, Y, A.
			int alwaysPropCount = _settings.UsernameProperties.Count;
			int orderNo = 0;
			foreach (WebInterfacePropertySettings settingsProp in _settings.UsernameProperties)
			{
				var item = new PropListItem()
					{
						PropertyName = settingsProp.Name,
						DisplayName = settingsProp.DisplayName,
						IsReadonly = _settings.AlwaysUsernameProperties.Contains(settingsProp.Name),
						OrderNo = orderNo++,
					};

				if (_settings.AlwaysUsernameProperties.Contains(item.PropertyName))
				{
					item.OrderNo = alwaysPropCount + orderNo;
				}

				list.Add(item);
			}

			// Compared against the list still attached, before it is replaced; an empty previous
			// list makes the position -1.
			if (unamePropsSource.Count - 1 < _fallbackPos)
			{
				_fallbackPos = unamePropsSource.Count - 1;
			}
			// The source's Sort of OrderNo is served by SortableList, whose ApplySortCore orders
			// entries by that value.
			unamePropsSource.DataSource = list;
			unamePropsSource.Position = _fallbackPos;

			propertiesLBox.ResumeLayout(false);
		}

		void SetExampleTextControls()
		{
			exampleTextCheck.Checked = _settings.ExampleTextEnabled;

			examleTextEdit.Text = _settings.ExampleText;
		}

		protected override bool IsModified()
		{
			return _settings.IsModified();
		}

		void UpdateControls()
		{
			bool enable = defaultDomainCheck.Checked;
			defaultDomainCombo.Enabled = enable;

			enable = exampleTextCheck.Checked;
			examleTextEdit.Enabled = enable;

			UpdateUpPropertyButton();
			UpdateDownPropertyButton();
			UpdateRemovePropertyButton();
		}

		void UpdateUpPropertyButton()
		{
			if (unamePropsSource.Count == 0 || unamePropsSource.Current == null)
			{
				upPropertyButton.Enabled = false;
				return;
			}

			// Up needs an entry above and a current entry that is not read-only.
			bool canMove = unamePropsSource.Position >= 1;
			var item = (PropListItem)unamePropsSource.Current;

			upPropertyButton.Enabled = canMove && !item.IsReadonly;
		}

		void UpdateDownPropertyButton()
		{
			if (unamePropsSource.Count == 0 || unamePropsSource.Current == null)
			{
				downPropertyButton.Enabled = false;
				return;
			}

			// Down is enabled only when at least one entry follows the current one, and neither
			// the current entry nor the next one is read-only.
			bool canMove = unamePropsSource.Position < (unamePropsSource.Count - 1);
			if (canMove)
			{
				var current = (PropListItem)unamePropsSource.Current;
				canMove = !current.IsReadonly;
			}

			// The next entry is read only when canMove is still true, so index Count is never
			// touched. Example: Count 3 and Position 2 leaves canMove false.
			int position = unamePropsSource.Position + 1;
			if (canMove)
			{
				var item = (PropListItem)unamePropsSource[position];
				canMove = !item.IsReadonly;
			}

			downPropertyButton.Enabled = canMove;
		}

		void UpdateRemovePropertyButton()
		{
			if (unamePropsSource.Count == 0 || unamePropsSource.Current == null)
			{
				removePropertyButton.Enabled = false;
				return;
			}

			var item = (PropListItem)unamePropsSource.Current;
			removePropertyButton.Enabled = !item.IsReadonly;
		}

		void AddPropertyButtonClick(object sender, EventArgs e)
		{
			using (var dlg = new AddPropertyDialog(_schema))
			{
				DialogResult dr = dlg.ShowDialog(this);
				if (dr != DialogResult.OK)
				{
					return;
				}

				// if the property already in unameProps, just move position to it
				var list = (SortableList<PropListItem>)unamePropsSource.DataSource;
				for (int i = 0; i < unamePropsSource.Count; i++)
				{
					// Names are matched case-insensitively, so choosing an existing property only
					// selects it.
					if (list[i].PropertyName.Equals(dlg.PropertyName, StringComparison.InvariantCultureIgnoreCase))
					{
						unamePropsSource.Position = i;
						return;
					}
				}

				// New entries go at the current position, unless nothing is selected or the
				// current entry is read-only. In that case they go at the first read-only entry,
				// or at the end if there is none. Example: X, Y, A (read-only) with A current
				// gives idx 2.
				int idx = unamePropsSource.Position;
				if (idx < 0 || list[idx].IsReadonly)
				{
					idx = 0;

					for (; idx < list.Count; idx++)
					{
						if (list[idx].IsReadonly)
						{
							break;
						}
					}
				}

				// Entries from idx on move down one OrderNo step, and the new entry takes the
				// value the entry at idx held before this shift.
				for (int i = idx; i < list.Count; i++)
				{
					list[i].OrderNo++;
				}

				var item = new PropListItem()
					{
						PropertyName = dlg.PropertyName,
						DisplayName = dlg.PropertyDisplayName,
						IsReadonly = _settings.AlwaysUsernameProperties.Contains(dlg.PropertyName),
						OrderNo = (idx < list.Count ? list[idx].OrderNo - 1 : 0),
					};

				list.Insert(idx, item);

				unamePropsSource.Position = idx;
			}
		}

		void DefaultDomainCheckedChanged(object sender, EventArgs e)
		{
			// The flag goes into _settings at once; the "apply to all" handlers read it from there
			// rather than from the check box.
			_settings.DefaultDomainEnabled = defaultDomainCheck.Checked;
			UpdateControls();
		}

		void ExampleTextCheckedChanged(object sender, EventArgs e)
		{
			_settings.ExampleTextEnabled = exampleTextCheck.Checked;
			UpdateControls();
		}

		/// <summary>
		/// Copies the enabled flag held in _settings and the domain selected in the combo. Each
		/// portal is saved separately.
		/// </summary>
		void DefaultDomainApplyToAllWebButtonClick(object sender, EventArgs e)
		{
			using (new WaitCursor())
			{
				var manager = WebInterfaceConfigurationManager.Instance;

				foreach (WebInterfaceConfiguration conf in manager.Configurations)
				{
					var settings = conf.ConfigurationSettings.SigninSettings;
					settings.DefaultDomain = defaultDomainCombo.Text;
					settings.DefaultDomainEnabled = _settings.DefaultDomainEnabled;
					manager.SaveConfigurationSettings(settings, null);
				}
			}

			ConfiguratorLogger.LogInfo(Strings.SettingsAppliedToAllWebInterfaces);
		}

		void ExampleTextApplyToAllWebButtonClick(object sender, EventArgs e)
		{
			// The text comes from the edit box and the flag from _settings. Each configuration is
			// saved separately and one log entry follows the loop.
			using (new WaitCursor())
			{
				var manager = WebInterfaceConfigurationManager.Instance;

				foreach (WebInterfaceConfiguration conf in manager.Configurations)
				{
					var settings = conf.ConfigurationSettings.SigninSettings;
					settings.ExampleText = examleTextEdit.Text;
					settings.ExampleTextEnabled = _settings.ExampleTextEnabled;

					manager.SaveConfigurationSettings(settings, null);
				}
			}

			ConfiguratorLogger.LogInfo(Strings.SettingsAppliedToAllWebInterfaces);
		}

		void UsernamePropertiesApplyToAllWebButtonClick(object sender, EventArgs e)
		{
			using (new WaitCursor())
			{
				var manager = WebInterfaceConfigurationManager.Instance;

				// The name list is built once and includes the always-required properties. Each
				// configuration then gets fresh property objects created with its own
				// ConfigurationType.
				ICollection<string> unameProps = GetUnamePropsDataFromControls();

				foreach (WebInterfaceConfiguration conf in manager.Configurations)
				{
					var settings = conf.ConfigurationSettings.SigninSettings;

					ICollection<WebInterfacePropertySettings> props = settings.UsernameProperties;
					props.Clear();

					foreach (string prop in unameProps)
					{
						var uProp = new WebInterfacePropertySettings(conf.ConfigurationType);
						uProp.Name = prop;
						uProp.Save();

						props.Add(uProp);
					}

					manager.SaveConfigurationSettings(settings, null);
				}
			}

			ConfiguratorLogger.LogInfo(Strings.SettingsAppliedToAllWebInterfaces);
		}

		/// <summary>
		/// Sorts by OrderNo with ties broken by name, then appends any always-required property
		/// missing from the list. Except also drops duplicates among those appended names.
		/// </summary>
		ICollection<string> GetUnamePropsDataFromControls()
		{
			var list = (SortableList<PropListItem>)unamePropsSource.DataSource;
			var props = list.OrderBy(item => item.OrderNo)
				.ThenBy(item => item.PropertyName)
				.Select(item => item.PropertyName)
				.ToList();

			var alwaysProps = _settings.AlwaysUsernameProperties.Except(props).ToList();
			props.AddRange(alwaysProps);

			return props;
		}

		void UnamePropsSourcePositionChanged(object sender, EventArgs e)
		{
		}

		void UnamePropsSourceCurrentItemChanged(object sender, EventArgs e)
		{
		}

		void UpPropertyButtonClick(object sender, EventArgs e)
		{
			// The button state is recomputed before acting, so the move only happens under the
			// same rule that enables the button.
			UpdateUpPropertyButton();

			if (!upPropertyButton.Enabled)
			{
				return;
			}

			var list = (SortableList<PropListItem>)unamePropsSource.DataSource;

			int currentPos = unamePropsSource.Position;

			PropListItem currentItem = list[currentPos];
			int currentOrderNo = currentItem.OrderNo;

			PropListItem prevItem = list[currentPos - 1];
			int prevOrderNo = prevItem.OrderNo;

			// Swaps OrderNo with the entry above and rebinds a list sorted by OrderNo. Example:
			// A=0, B=1 with B at position 1 becomes B=0, A=1, and the selection moves to position
			// 0 so it stays on B.
			currentItem.OrderNo = prevOrderNo;
			prevItem.OrderNo = currentOrderNo;

			unamePropsSource.DataSource = new SortableList<PropListItem>(list.OrderBy(i => i.OrderNo).ToList());

			unamePropsSource.Position = currentPos - 1;
		}

		void DownPropertyButtonClick(object sender, EventArgs e)
		{
			UpdateDownPropertyButton();

			if (!downPropertyButton.Enabled)
			{
				return;
			}

			var list = (SortableList<PropListItem>)unamePropsSource.DataSource;

			int currentPos = unamePropsSource.Position;

			PropListItem currentItem = list[currentPos];
			int currentOrderNo = currentItem.OrderNo;

			PropListItem nextItem = list[currentPos + 1];
			int nextOrderNo = nextItem.OrderNo;

			currentItem.OrderNo = nextOrderNo;
			nextItem.OrderNo = currentOrderNo;

			// Mirrors the up move: swap with the entry below, re-sort, and keep the selection on
			// the moved entry.
			unamePropsSource.DataSource = new SortableList<PropListItem>(list.OrderBy(i => i.OrderNo).ToList());

			unamePropsSource.Position = currentPos + 1;
		}

		void RemovePropertyButtonClick(object sender, EventArgs e)
		{
			UpdateRemovePropertyButton();

			if (!removePropertyButton.Enabled)
			{
				return;
			}

			// Button2 makes No the default answer.
			DialogResult dr = MessageBox.Show(this, Strings.ConfirmPropertyDeletion,
				Strings.ConfirmDeletion, MessageBoxButtons.YesNo,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

			if (dr != DialogResult.Yes)
			{
				return;
			}

			var list = (SortableList<PropListItem>)unamePropsSource.DataSource;
			int currentPos = unamePropsSource.Position;

			list.RemoveAt(currentPos);

			// Keeps the selection in range. Example: removing position 2 of 3 selects position 1;
			// removing the only entry gives -1.
			if (unamePropsSource.Count - 1 < currentPos)
			{
				currentPos = unamePropsSource.Count - 1;
			}
			unamePropsSource.Position = currentPos;
		}

		void exampleTextGBox_Enter(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// The list box shows DisplayName and uses PropertyName as its value, both taken from
		/// unamePropsSource.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureUsernameOptionsDialog));
			this.DomainlessUsernameGBox = new System.Windows.Forms.GroupBox();
			this.defaultDomainApplyToAllWebButton = new System.Windows.Forms.Button();
			this.defaultDomainCombo = new System.Windows.Forms.ComboBox();
			this.defaultDomainLabel = new System.Windows.Forms.Label();
			this.domainlessUsernamePrompt = new System.Windows.Forms.Label();
			this.defaultDomainCheck = new System.Windows.Forms.CheckBox();
			this.usernamePropertyGBox = new System.Windows.Forms.GroupBox();
			this.removePropertyButton = new System.Windows.Forms.Button();
			this.addPropertyButton = new System.Windows.Forms.Button();
			this.downPropertyButton = new System.Windows.Forms.Button();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.upPropertyButton = new System.Windows.Forms.Button();
			this.propertiesLBox = new System.Windows.Forms.ListBox();
			this.unamePropsSource = new System.Windows.Forms.BindingSource(this.components);
			this.usernamePropertyApplyToAllWebButton = new System.Windows.Forms.Button();
			this.usernamePropertyLabel = new System.Windows.Forms.Label();
			this.usernamePropertyPrompt = new System.Windows.Forms.Label();
			this.gap01 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.exampleTextGBox = new System.Windows.Forms.GroupBox();
			this.examleTextEdit = new System.Windows.Forms.TextBox();
			this.exampleTextCheck = new System.Windows.Forms.CheckBox();
			this.hintExampleTextLabel = new System.Windows.Forms.Label();
			this.customExampleTextLabel = new System.Windows.Forms.Label();
			this.exampleTextApplyToAllWebButton = new System.Windows.Forms.Button();
			this.buttonsControl = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ButtonsOkCancelApplyControl();
			this.DomainlessUsernameGBox.SuspendLayout();
			this.usernamePropertyGBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.unamePropsSource)).BeginInit();
			this.exampleTextGBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// DomainlessUsernameGBox
			// 
			this.DomainlessUsernameGBox.Controls.Add(this.defaultDomainApplyToAllWebButton);
			this.DomainlessUsernameGBox.Controls.Add(this.defaultDomainCombo);
			this.DomainlessUsernameGBox.Controls.Add(this.defaultDomainLabel);
			this.DomainlessUsernameGBox.Controls.Add(this.domainlessUsernamePrompt);
			this.DomainlessUsernameGBox.Controls.Add(this.defaultDomainCheck);
			resources.ApplyResources(this.DomainlessUsernameGBox, "DomainlessUsernameGBox");
			this.DomainlessUsernameGBox.Name = "DomainlessUsernameGBox";
			this.DomainlessUsernameGBox.TabStop = false;
			// 
			// defaultDomainApplyToAllWebButton
			// 
			resources.ApplyResources(this.defaultDomainApplyToAllWebButton, "defaultDomainApplyToAllWebButton");
			this.defaultDomainApplyToAllWebButton.Name = "defaultDomainApplyToAllWebButton";
			this.defaultDomainApplyToAllWebButton.UseVisualStyleBackColor = true;
			this.defaultDomainApplyToAllWebButton.Click += new System.EventHandler(this.DefaultDomainApplyToAllWebButtonClick);
			// 
			// defaultDomainCombo
			// 
			resources.ApplyResources(this.defaultDomainCombo, "defaultDomainCombo");
			this.defaultDomainCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.defaultDomainCombo.FormattingEnabled = true;
			this.defaultDomainCombo.Name = "defaultDomainCombo";
			// 
			// defaultDomainLabel
			// 
			resources.ApplyResources(this.defaultDomainLabel, "defaultDomainLabel");
			this.defaultDomainLabel.Name = "defaultDomainLabel";
			// 
			// domainlessUsernamePrompt
			// 
			resources.ApplyResources(this.domainlessUsernamePrompt, "domainlessUsernamePrompt");
			this.domainlessUsernamePrompt.Name = "domainlessUsernamePrompt";
			// 
			// defaultDomainCheck
			// 
			resources.ApplyResources(this.defaultDomainCheck, "defaultDomainCheck");
			this.defaultDomainCheck.FlatAppearance.BorderSize = 0;
			this.defaultDomainCheck.Name = "defaultDomainCheck";
			this.defaultDomainCheck.UseVisualStyleBackColor = true;
			this.defaultDomainCheck.CheckedChanged += new System.EventHandler(this.DefaultDomainCheckedChanged);
			// 
			// usernamePropertyGBox
			// 
			this.usernamePropertyGBox.Controls.Add(this.removePropertyButton);
			this.usernamePropertyGBox.Controls.Add(this.addPropertyButton);
			this.usernamePropertyGBox.Controls.Add(this.downPropertyButton);
			this.usernamePropertyGBox.Controls.Add(this.upPropertyButton);
			this.usernamePropertyGBox.Controls.Add(this.propertiesLBox);
			this.usernamePropertyGBox.Controls.Add(this.usernamePropertyApplyToAllWebButton);
			this.usernamePropertyGBox.Controls.Add(this.usernamePropertyLabel);
			this.usernamePropertyGBox.Controls.Add(this.usernamePropertyPrompt);
			resources.ApplyResources(this.usernamePropertyGBox, "usernamePropertyGBox");
			this.usernamePropertyGBox.Name = "usernamePropertyGBox";
			this.usernamePropertyGBox.TabStop = false;
			// 
			// removePropertyButton
			// 
			resources.ApplyResources(this.removePropertyButton, "removePropertyButton");
			this.removePropertyButton.Name = "removePropertyButton";
			this.removePropertyButton.UseVisualStyleBackColor = true;
			this.removePropertyButton.Click += new System.EventHandler(this.RemovePropertyButtonClick);
			// 
			// addPropertyButton
			// 
			resources.ApplyResources(this.addPropertyButton, "addPropertyButton");
			this.addPropertyButton.Name = "addPropertyButton";
			this.addPropertyButton.UseVisualStyleBackColor = true;
			this.addPropertyButton.Click += new System.EventHandler(this.AddPropertyButtonClick);
			// 
			// downPropertyButton
			// 
			resources.ApplyResources(this.downPropertyButton, "downPropertyButton");
			this.downPropertyButton.ImageList = this.imageList;
			this.downPropertyButton.Name = "downPropertyButton";
			this.downPropertyButton.UseVisualStyleBackColor = true;
			this.downPropertyButton.Click += new System.EventHandler(this.DownPropertyButtonClick);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Black;
			this.imageList.Images.SetKeyName(0, "MoveDown.bmp");
			this.imageList.Images.SetKeyName(1, "MoveUp.bmp");
			// 
			// upPropertyButton
			// 
			resources.ApplyResources(this.upPropertyButton, "upPropertyButton");
			this.upPropertyButton.ImageList = this.imageList;
			this.upPropertyButton.Name = "upPropertyButton";
			this.upPropertyButton.UseVisualStyleBackColor = true;
			this.upPropertyButton.Click += new System.EventHandler(this.UpPropertyButtonClick);
			// 
			// propertiesLBox
			// 
			resources.ApplyResources(this.propertiesLBox, "propertiesLBox");
			this.propertiesLBox.DataSource = this.unamePropsSource;
			this.propertiesLBox.DisplayMember = "DisplayName";
			this.propertiesLBox.Name = "propertiesLBox";
			this.propertiesLBox.ValueMember = "PropertyName";
			// 
			// unamePropsSource
			// 
			this.unamePropsSource.AllowNew = true;
			this.unamePropsSource.DataSource = typeof(Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.ConfigureUsernameOptionsDialog.PropListItem);
			this.unamePropsSource.Sort = "OrderNo";
			this.unamePropsSource.CurrentItemChanged += new System.EventHandler(this.UnamePropsSourceCurrentItemChanged);
			this.unamePropsSource.PositionChanged += new System.EventHandler(this.UnamePropsSourcePositionChanged);
			// 
			// usernamePropertyApplyToAllWebButton
			// 
			resources.ApplyResources(this.usernamePropertyApplyToAllWebButton, "usernamePropertyApplyToAllWebButton");
			this.usernamePropertyApplyToAllWebButton.Name = "usernamePropertyApplyToAllWebButton";
			this.usernamePropertyApplyToAllWebButton.UseVisualStyleBackColor = true;
			this.usernamePropertyApplyToAllWebButton.Click += new System.EventHandler(this.UsernamePropertiesApplyToAllWebButtonClick);
			// 
			// usernamePropertyLabel
			// 
			resources.ApplyResources(this.usernamePropertyLabel, "usernamePropertyLabel");
			this.usernamePropertyLabel.Name = "usernamePropertyLabel";
			// 
			// usernamePropertyPrompt
			// 
			resources.ApplyResources(this.usernamePropertyPrompt, "usernamePropertyPrompt");
			this.usernamePropertyPrompt.Name = "usernamePropertyPrompt";
			// 
			// gap01
			// 
			resources.ApplyResources(this.gap01, "gap01");
			this.gap01.Name = "gap01";
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// exampleTextGBox
			// 
			this.exampleTextGBox.Controls.Add(this.examleTextEdit);
			this.exampleTextGBox.Controls.Add(this.exampleTextCheck);
			this.exampleTextGBox.Controls.Add(this.hintExampleTextLabel);
			this.exampleTextGBox.Controls.Add(this.customExampleTextLabel);
			this.exampleTextGBox.Controls.Add(this.exampleTextApplyToAllWebButton);
			resources.ApplyResources(this.exampleTextGBox, "exampleTextGBox");
			this.exampleTextGBox.Name = "exampleTextGBox";
			this.exampleTextGBox.TabStop = false;
			this.exampleTextGBox.Enter += new System.EventHandler(this.exampleTextGBox_Enter);
			// 
			// examleTextEdit
			// 
			resources.ApplyResources(this.examleTextEdit, "examleTextEdit");
			this.examleTextEdit.Name = "examleTextEdit";
			// 
			// exampleTextCheck
			// 
			resources.ApplyResources(this.exampleTextCheck, "exampleTextCheck");
			this.exampleTextCheck.FlatAppearance.BorderSize = 0;
			this.exampleTextCheck.Name = "exampleTextCheck";
			this.exampleTextCheck.UseVisualStyleBackColor = true;
			this.exampleTextCheck.CheckedChanged += new System.EventHandler(this.ExampleTextCheckedChanged);
			// 
			// hintExampleTextLabel
			// 
			resources.ApplyResources(this.hintExampleTextLabel, "hintExampleTextLabel");
			this.hintExampleTextLabel.ForeColor = System.Drawing.SystemColors.GrayText;
			this.hintExampleTextLabel.Name = "hintExampleTextLabel";
			// 
			// customExampleTextLabel
			// 
			resources.ApplyResources(this.customExampleTextLabel, "customExampleTextLabel");
			this.customExampleTextLabel.Name = "customExampleTextLabel";
			// 
			// exampleTextApplyToAllWebButton
			// 
			resources.ApplyResources(this.exampleTextApplyToAllWebButton, "exampleTextApplyToAllWebButton");
			this.exampleTextApplyToAllWebButton.Name = "exampleTextApplyToAllWebButton";
			this.exampleTextApplyToAllWebButton.UseVisualStyleBackColor = true;
			this.exampleTextApplyToAllWebButton.Click += new System.EventHandler(this.ExampleTextApplyToAllWebButtonClick);
			// 
			// buttonsControl
			// 
			resources.ApplyResources(this.buttonsControl, "buttonsControl");
			this.buttonsControl.Name = "buttonsControl";
			// 
			// ConfigureUsernameOptionsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.exampleTextGBox);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.usernamePropertyGBox);
			this.Controls.Add(this.gap01);
			this.Controls.Add(this.DomainlessUsernameGBox);
			this.Controls.Add(this.buttonsControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigureUsernameOptionsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.DomainlessUsernameGBox.ResumeLayout(false);
			this.DomainlessUsernameGBox.PerformLayout();
			this.usernamePropertyGBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.unamePropsSource)).EndInit();
			this.exampleTextGBox.ResumeLayout(false);
			this.exampleTextGBox.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// One row of the property list. Only OrderNo raises PropertyChanged, so reordering is the
		/// only change the binding source is notified of.
		/// </summary>
		public class PropListItem : INotifyPropertyChanged
		{
			public string PropertyName { get; set; }
			public string DisplayName { get; set; }
			public bool IsReadonly { get; set; }

			int _orderNo;
			public int OrderNo
			{
				get { return this._orderNo; }
				set
				{
					SetProperty(ref this._orderNo, value, "OrderNo");
				}
			}

			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// Returns without raising the event when the new value equals the old one.
			/// </summary>
			void SetProperty<T>(ref T field, T value, string name)
			{
				if (EqualityComparer<T>.Default.Equals(field, value))
				{
					return;
				}

				field = value;
				var eh = this.PropertyChanged;
				if (null != eh)
				{
					eh(this, new PropertyChangedEventArgs(name));
				}
			}

			public override string ToString()
			{
				// Puts the order number between the name and the display name.
				return PropertyName + " " + OrderNo + " " + DisplayName;
			}
		}

		/// <summary>
		/// BindingList that reports sort support. The list constructor casts
		/// IList&lt;PropListItem&gt; to IList&lt;T&gt;, so that constructor only works when T is
		/// PropListItem.
		/// </summary>
		public class SortableList<T> : BindingList<T>
		{
		    public SortableList(IList<PropListItem> list)
				: base((IList < T >)list)
			{
			}

			public SortableList()
			{

			}

			protected override bool SupportsSortingCore
			{
				get { return true; }
			}

			protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
			{
				// Multiplying by -1 reverses each comparison for descending order.
				int modifier = (direction == ListSortDirection.Ascending) ? 1 : -1;

				// Properties whose type does not implement IComparable are ignored, leaving the
				// order unchanged.
				if (prop.PropertyType.GetInterface("IComparable") == null)
				{
					return;
				}

				var itemsList = this.Items.ToList();

				itemsList.Sort((a,b) =>
				{
					var compA = (IComparable)prop.GetValue(a);
					// When the first item's value is null, the pair compares as equal regardless
					// of the second item.
					if (compA == null)
					{
						return 0;
					}

					var compB = (IComparable)prop.GetValue(b);
					return (compA.CompareTo(compB) * modifier);
				});

				// Refills the protected Items collection directly, which does not raise a
				// ListChanged event for each item.
				this.Items.Clear();
				foreach (T i in itemsList)
				{
					this.Items.Add(i);
				}
			}
		}
	}
}
