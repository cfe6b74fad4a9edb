/*
 * Edits the sign-in settings of one web interface: a default domain with its on/off flag, an
 * ordered list of properties accepted as user names, and optional example text. UpdateData moves
 * values between the settings object and the controls in one direction or the other, then
 * refreshes which controls are enabled. The property rows are PropListItem objects in a
 * SortableList, bound to the list box through unamePropsSource. Row order comes from OrderNo, and
 * rows listed in AlwaysUsernameProperties are read-only and placed after the others. Each "apply
 * to all" button copies one section to every configuration held by
 * WebInterfaceConfigurationManager and saves each one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Config = Daldalio.Adaxes.Web.UI.Configuration;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
	/// <summary>
	/// Dialog for one WebInterfaceSigninSettings instance. The check boxes write their flags
	/// straight into that instance, while the other values reach it only through UpdateData(true).
	/// </summary>
	public class ConfigureUserNameOptionsDialog : ConfigurationSettingsBaseForm
	{
		private readonly WebInterfaceSigninSettings settings;
		private IAdmServiceSchema schema;
		/// <summary>
		/// Row index restored after the list is rebound in SetUnamePropsControls. Nothing but the
		/// clamp there assigns it, so it starts at 0.
		/// </summary>
		int fallbackPos;

		private List<string> defaultDomains;
		/// <summary>
		/// Limits the "domains unavailable" warning to one showing for the life of this dialog.
		/// </summary>
		private bool defaultDomainWarningOnceShown = false;

		private System.ComponentModel.IContainer components;
		private ButtonsOkCancelApplyControl buttonsControl;
		private System.Windows.Forms.GroupBox DomainlessUsernameGBox;
		private System.Windows.Forms.CheckBox defaultDomainCheck;
		private System.Windows.Forms.Label domainlessUsernamePrompt;
		private System.Windows.Forms.Label defaultDomainLabel;
		private System.Windows.Forms.ComboBox defaultDomainCombo;
		private System.Windows.Forms.Button defaultDomainApplyToAllWebButton;
		private System.Windows.Forms.GroupBox usernamePropertyGBox;
		private System.Windows.Forms.Label usernamePropertyPrompt;
		private System.Windows.Forms.Panel gap01;
		private System.Windows.Forms.Label usernamePropertyLabel;
		private System.Windows.Forms.Button removePropertyButton;
		private System.Windows.Forms.Button addPropertyButton;
		private System.Windows.Forms.Button downPropertyButton;
		private System.Windows.Forms.Button upPropertyButton;
		private System.Windows.Forms.ListBox propertiesLBox;
		private System.Windows.Forms.Button usernamePropertyApplyToAllWebButton;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.GroupBox exampleTextGBox;
		private System.Windows.Forms.Label hintExampleTextLabel;
		private System.Windows.Forms.CheckBox exampleTextCheck;
		private System.Windows.Forms.Label customExampleTextLabel;
		private System.Windows.Forms.TextBox examleTextEdit;
		private System.Windows.Forms.Button exampleTextApplyToAllWebButton;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.BindingSource unamePropsSource;
		private System.Windows.Forms.Panel panel1;

		#region Private class PropListItem : INotifyPropertyChanged
		/// <summary>
		/// BindingList that reports sort support, so the Sort = "OrderNo" set on unamePropsSource
		/// can be applied to it.
		/// </summary>
		private sealed class SortableList<TItem> : BindingList<TItem>
		{
			/// <summary>
			/// The cast succeeds only when TItem is PropListItem, which is the only way this class
			/// is constructed here.
			/// </summary>
			internal SortableList(IList<PropListItem> list) : base((IList<TItem>)list)
			{
			}
			internal SortableList() : base() { }

			protected override bool SupportsSortingCore
			{
				get { return true; }
			}

			protected override void ApplySortCore(
			   PropertyDescriptor prop,
			   ListSortDirection direction)
			{
				if (null == prop) return;
				// Ascending gives 1 and descending gives -1. Multiplying CompareTo by it reverses
				// the order, so a result of 1 becomes -1.
				int modifier = (ListSortDirection.Ascending == direction) ? 1 : -1;
				// The sort does nothing unless the property type implements IComparable, which is
				// the case for the int OrderNo.
				if (prop.PropertyType.GetInterface("IComparable") == null) return;
				var list = Items.ToList();
				list.Sort((a, b) =>
				{
					var first = (IComparable)prop.GetValue(a);
					// A null left value compares as equal to anything, so it keeps its relative
					// place.
					if (null == first) return 0;
					var second = (IComparable)prop.GetValue(b);
					return first.CompareTo(second) * modifier;
				});
				// Items is refilled in place so the list object stays the same. The Reset event
				// afterwards tells bound controls to redraw every row.
				Items.Clear();
				foreach (var item in list)
					Items.Add(item);
				OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}

		/// <summary>
		/// One row of the property list. Only OrderNo raises PropertyChanged, so changes to the
		/// order are the only ones listeners see.
		/// </summary>
		private class PropListItem : INotifyPropertyChanged
		{
			public override string ToString()
			{
				// The list box shows DisplayName through DisplayMember, so this string is not the
				// text a row shows.
				return this.PropertyName + " " + this.OrderNo + " " + this.DisplayName;
			}

			public event PropertyChangedEventHandler PropertyChanged;

			public string PropertyName { get; set; }
			public string DisplayName { get; set; }
			public bool IsReadonly { get; set; }

			private int orderNo;
			public int OrderNo
			{
				get { return orderNo; }
				set { SetProperty(ref orderNo, value, "OrderNo"); }
			}
			/// <summary>
			/// Returns early when the value is unchanged, so assigning the same OrderNo raises no
			/// event.
			/// </summary>
			private void SetProperty<T>(ref T field, T value, string name)
			{
				if (EqualityComparer<T>.Default.Equals(field, value)) return;
				field = value;
				var handler = PropertyChanged;
				if (null != handler) handler(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion

		/// <summary>
		/// The controls must exist before InternalInitialization fills them from settings.
		/// </summary>
		internal ConfigureUserNameOptionsDialog(WebInterfaceSigninSettings settings)
		{
			this.InitializeComponent();
			this.settings = settings;
			this.InternalInitialization();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.ReleaseChangeHandlerToInputControls(this);

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		protected override bool SaveSettings()
		{
			return WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(settings, null);
		}

		protected override void LoadSettings()
		{
			settings.Load();
		}

		/// <summary>
		/// The true direction copies controls into settings, and false fills controls from
		/// settings. Either way, the enable states are recomputed afterwards.
		/// </summary>
		protected override void UpdateData(bool fromControls)
		{
			if (fromControls)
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

		protected override bool IsModified()
		{
			return settings.IsModified();
		}

		/// <summary>
		/// Reads the schema and the names of managed domains from the service for this
		/// configuration type. Any exception is logged, leaving schema null and the domain list
		/// empty. DefaultDomainComboEnter later reacts to the null schema.
		/// </summary>
		private void InternalInitialization()
		{
			schema = null;
			defaultDomains = new List<string>();
			try
			{
				Interop.Adsi.PersistentObjects.IAdmService service = WebInterfaceConfigurationManager.Instance.GetService(settings.ConfigurationType, e => { });
				schema = service.GetSchemaOrDefault();

				if (null != service)
				{
					this.defaultDomains = service.GetManagedDomains().OfType<Interop.Adsi.PersistentObjects.IAdmManagedDomainInfo>().Select(d => d.Name).ToList();
				}
			}
			catch (Exception e)
			{
				Logger.Log(MessageType.Error, e);
			}

			this.AcceptButton = this.GetOkButton();
			this.CancelButton = this.GetCancelButton();

			// Fills every control from the loaded settings.
			this.UpdateData(false);
		}

		private void GetDefaultDomainData()
		{
			settings.DefaultDomainEnabled = defaultDomainCheck.Checked;
			settings.DefaultDomain = defaultDomainCombo.Text;
		}

		/// <summary>
		/// Replaces the stored list with new property settings in the order shown in the dialog,
		/// including any always-present property that is missing. Each item gets only its Name and
		/// is saved before it is added.
		/// </summary>
		private void GetUnamePropsData()
		{
			var orderedUnameProps = GetUnamePropsDataFromControls();

			settings.UsernameProperties.Clear();
			foreach (var prop in orderedUnameProps)
			{
				var item = new WebInterfacePropertySettings(settings.ConfigurationType);
				item.Name = prop;
				item.Save();
				settings.UsernameProperties.Add(item);
			}
		}

		private void GetExampleTextData()
		{
			settings.ExampleTextEnabled = exampleTextCheck.Checked;
			settings.ExampleText = examleTextEdit.Text;
		}

		/// <summary>
		/// The combo is a DropDownList, so a saved domain must be one of its items to be selected.
		/// For managed domains [a, b] and a saved "c", the items become [c, a, b] with index 0
		/// selected. A null or blank saved domain leaves nothing selected.
		/// </summary>
		private void SetDefaultDomainControls()
		{
			defaultDomainCheck.Checked = settings.DefaultDomainEnabled;
			defaultDomainCombo.Items.Clear();

			var defaultDomainsArray = this.defaultDomains.Cast<object>().ToArray();
			if (this.defaultDomains.Count > 0)
			{
				this.defaultDomainCombo.Items.AddRange(defaultDomainsArray);
			}
			int i = defaultDomainCombo.Items.IndexOf(settings.DefaultDomain);

			string enteredTxt = (settings.DefaultDomain ?? "").Trim();
			if (i < 0 && !string.IsNullOrEmpty(enteredTxt))
			{
				defaultDomainCombo.Items.Insert(0, enteredTxt);
				i = 0;
			}

			if (i >= 0) defaultDomainCombo.SelectedIndex = i;
		}

		/// <summary>
		/// Numbers ordinary rows 0, 1, 2 and so on, and gives always-present rows cnt + pos so they
		/// sort after them. With three properties where the third is always-present, pos is already
		/// 3 when that row is reached, so the OrderNo values are 0, 1 and 6.
		/// </summary>
		private void SetUnamePropsControls()
		{
			this.propertiesLBox.SuspendLayout();

			var unamePropList = new SortableList<PropListItem>();
			int cnt = settings.UsernameProperties.Count;
			int pos = 0;
			PropListItem item;
			foreach (var prop in settings.UsernameProperties)
			{
				item = new PropListItem()
				{
					PropertyName = prop.Name,
					DisplayName = prop.DisplayName,
					IsReadonly = settings.AlwaysUsernameProperties.Contains(prop.Name),
					OrderNo = pos++
				};

				if (settings.AlwaysUsernameProperties.Contains(item.PropertyName))
				{
					item.OrderNo = cnt + pos;
				}

				unamePropList.Add(item);
			}

			// Clamps the restore position to the last row of the list being replaced. An empty
			// list gives -1.
			if (unamePropsSource.Count - 1 < fallbackPos) fallbackPos = unamePropsSource.Count - 1;
			unamePropsSource.SuspendBinding();
			unamePropsSource.Position = -1;
			// Setting the DataSource to the type first empties the source before the new list is
			// attached.
			unamePropsSource.DataSource = unamePropList.GetType();
			try
			{
				// Any ArgumentOutOfRangeException raised while rebinding is swallowed, and the
				// position is restored just below.
				unamePropsSource.DataSource = unamePropList;
			}
			catch (ArgumentOutOfRangeException) { } // Just in case
			unamePropsSource.Position = fallbackPos;
			unamePropsSource.ResumeBinding();

			this.propertiesLBox.ResumeLayout(false);
		}

		private void SetExampleTextControls()
		{
			exampleTextCheck.Checked = settings.ExampleTextEnabled;
			examleTextEdit.Text = settings.ExampleText;
		}

		/// <summary>
		/// Each input is enabled only while its check box is ticked. The three list buttons follow
		/// the current row.
		/// </summary>
		private void UpdateControls()
		{
			bool enable = defaultDomainCheck.Checked;
			defaultDomainCombo.Enabled = enable;

			enable = exampleTextCheck.Checked;
			examleTextEdit.Enabled = enable;

			UpdateUpPropertyButton();
			UpdateDownPropertyButton();
			UpdateRemovePropertyButton();
		}

		/// <summary>
		/// Up is disabled with no current row, on the first row (position 0), or on a read-only
		/// row.
		/// </summary>
		private void UpdateUpPropertyButton()
		{
			if (unamePropsSource.Count == 0 || null == unamePropsSource.Current)
			{
				this.upPropertyButton.Enabled = false;
				return;
			}

			bool isFirst = unamePropsSource.Position < 1;
			var temp = (PropListItem)unamePropsSource.Current;
			upPropertyButton.Enabled = !isFirst && !temp.IsReadonly;
		}

		private void UpdateDownPropertyButton()
		{
			if (unamePropsSource.Count == 0 || null == unamePropsSource.Current)
			{
				this.downPropertyButton.Enabled = false;
				return;
			}

			// Down is allowed only when the position is at least one row before the end and
			// neither the current row nor the next one is always-present. For example, with 5 rows
			// only positions 0 to 3 pass.
			bool isLast = unamePropsSource.Position < unamePropsSource.Count - 1;
			if (isLast) isLast = !((PropListItem)unamePropsSource.Current).IsReadonly;
			// The next row is read only when the earlier checks passed, so generalPos is at most
			// Count - 1.
			int generalPos = unamePropsSource.Position + 1;
			if (isLast) isLast = !((PropListItem)unamePropsSource[generalPos]).IsReadonly;

			downPropertyButton.Enabled = isLast;
		}

		/// <summary>
		/// Read-only rows cannot be removed. An empty list or no current row also disables the
		/// button.
		/// </summary>
		private void UpdateRemovePropertyButton()
		{
			if (unamePropsSource.Count == 0 || null == unamePropsSource.Current)
			{
				this.removePropertyButton.Enabled = false;
				return;
			}

			var temp = (PropListItem)unamePropsSource.Current;
			removePropertyButton.Enabled = !temp.IsReadonly;
		}

		/// <summary>
		/// Asks for a property using the schema, which may be null. A case-insensitive match
		/// selects the existing row instead of adding a second one.
		/// </summary>
		private void AddPropertyButtonClick(object sender, EventArgs e)
		{
			using (AddPropertyDialog dialog = new AddPropertyDialog(schema))
			{
				DialogResult result = dialog.ShowDialog(this);
				if (result != DialogResult.OK) return;

				var list = (SortableList<PropListItem>)unamePropsSource.DataSource;
				for (int i = 0; i < unamePropsSource.Count; i++)
				{
					if (list[i].PropertyName.Equals(dialog.PropertyName, StringComparison.OrdinalIgnoreCase))
					{
						// Already associated
						unamePropsSource.Position = i;
						return;
					}
				}

				int pos = unamePropsSource.Position;
				// A position of -1, meaning no row is selected, inserts at the top.
				if (pos < 0) pos = 0;

				// Can't insert an item in the middle of unchangeable group
				if (pos < list.Count && list[pos].IsReadonly)
				{
					// Moves the insert point to the first read-only row, which is just before the
					// always-present group.
					pos = 0;
					for (; pos < list.Count; pos++)
					{
						if (list[pos].IsReadonly) break;
					}
				}

				// Shifts the rows at and after the insert point down by one. For OrderNo [0, 1, 6]
				// and pos 1, they become [0, 2, 7], and the new row takes 1.
				for (int i = pos; i < list.Count; i++)
				{
					list[i].OrderNo += 1;
				}

				var newItem = new PropListItem()
				{
					PropertyName = dialog.PropertyName,
					DisplayName = dialog.PropertyDisplayName,
					IsReadonly = settings.AlwaysUsernameProperties.Contains(dialog.PropertyName),
					OrderNo = (pos < list.Count) ? list[pos].OrderNo - 1 : pos
				};
				list.Insert(pos, newItem);

				unamePropsSource.Position = pos;
			}
		}

		/// <summary>
		/// Stores the flag immediately. The "apply to all" handler reads it from settings, not from
		/// the control.
		/// </summary>
		private void DefaultDomainCheckedChanged(object sender, EventArgs e)
		{
			settings.DefaultDomainEnabled = defaultDomainCheck.Checked;
			UpdateControls();
		}

		private void ExampleTextCheckedChanged(object sender, EventArgs e)
		{
			settings.ExampleTextEnabled = exampleTextCheck.Checked;
			UpdateControls();
		}

		/// <summary>
		/// Copies the default domain and its flag from this dialog's settings object to every
		/// configuration and saves each one.
		/// </summary>
		private void DefaultDomainApplyToAllWebButtonClick(object sender, EventArgs e)
		{
			using (new WaitCursor())
			{
				var mgr = WebInterfaceConfigurationManager.Instance;
				WebInterfaceSigninSettings signinSettings;
				foreach (var conf in mgr.Configurations)
				{
					signinSettings = conf.ConfigurationSettings.SigninSettings;
					signinSettings.DefaultDomain = settings.DefaultDomain;
					signinSettings.DefaultDomainEnabled = settings.DefaultDomainEnabled;
					mgr.SaveConfigurationSettings(signinSettings, null);
				}
			}
			ConfiguratorLogger.LogInfo(Config.Resources.Strings.SettingsAppliedToAllWebInterfaces);
		}

		private void ExampleTextApplyToAllWebButtonClick(object sender, EventArgs e)
		{
			using (new WaitCursor())
			{
				var mgr = WebInterfaceConfigurationManager.Instance;
				WebInterfaceSigninSettings signinSettings;
				foreach (var conf in mgr.Configurations)
				{
					signinSettings = conf.ConfigurationSettings.SigninSettings;
					signinSettings.ExampleText = settings.ExampleText;
					signinSettings.ExampleTextEnabled = settings.ExampleTextEnabled;
					mgr.SaveConfigurationSettings(signinSettings, null);
				}
			}
			ConfiguratorLogger.LogInfo(Config.Resources.Strings.SettingsAppliedToAllWebInterfaces);
		}

		/// <summary>
		/// Unlike the other two "apply to all" handlers, this one reads the order from the list
		/// itself. Each copy is created for its own configuration's type.
		/// </summary>
		private void UsernamePropertiesApplyToAllWebButtonClick(object sender, EventArgs e)
		{
			using (new WaitCursor())
			{
				var mgr = WebInterfaceConfigurationManager.Instance;
				ICollection<string> orderedUnameProps = GetUnamePropsDataFromControls();

				WebInterfaceSigninSettings signinSettings;
                ICollection<WebInterfacePropertySettings> unameProps;
                WebInterfacePropertySettings item;
				foreach (var conf in mgr.Configurations)
				{
					signinSettings = conf.ConfigurationSettings.SigninSettings;
                    unameProps = signinSettings.UsernameProperties;
					unameProps.Clear();
					// sort order known
                    foreach (var prop in orderedUnameProps)
                    {
						item = new WebInterfacePropertySettings(conf.ConfigurationType);
                        item.Name = prop;
						item.Save();
                        unameProps.Add(item);
                    }
					mgr.SaveConfigurationSettings(signinSettings, null);
				}
			}
			ConfiguratorLogger.LogInfo(Config.Resources.Strings.SettingsAppliedToAllWebInterfaces);
		}

		/// <summary>
		/// Orders rows by OrderNo, breaking ties by name, then appends every always-present
		/// property that is not yet listed. For rows a(0) and b(1) and always-present [c], the
		/// result is [a, b, c]. Except also removes duplicates.
		/// </summary>
		ICollection<string> GetUnamePropsDataFromControls()
		{
			var list = (SortableList<PropListItem>)unamePropsSource.DataSource;
			var orderedUnameProps = list
				.OrderBy(item => item.OrderNo)
				.ThenBy(item => item.PropertyName)
				.Select(item => item.PropertyName).ToList();
			var toAdd = settings.AlwaysUsernameProperties.Except(orderedUnameProps).ToList();
			orderedUnameProps.AddRange(toAdd);
			return orderedUnameProps;
		}

		private void UnamePropsSourcePositionChanged(object sender, EventArgs e)
		{
		}

		private void UnamePropsSourceCurrentItemChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Re-evaluates the enable rule first, so a click that is not allowed for the current row
		/// does nothing.
		/// </summary>
		private void UpPropertyButtonClick(object sender, EventArgs e)
		{
			this.UpdateUpPropertyButton();
			if (!upPropertyButton.Enabled) return;
			var list = (SortableList<PropListItem>)unamePropsSource.DataSource;
			int pos = unamePropsSource.Position;
			var temp = list[pos];
			int orderNo = temp.OrderNo;
			list[pos].OrderNo = list[pos - 1].OrderNo;
			list[pos - 1].OrderNo = orderNo;
			// Swaps OrderNo with the row above, then rebinds a list re-sorted by OrderNo. For [0,
			// 1, 2] at pos 2, the moved row ends up at index 1 and is selected there.
			unamePropsSource.DataSource = new SortableList<PropListItem>(list.OrderBy(i => i.OrderNo).ToList());
			unamePropsSource.Position = pos - 1;
		}

		private void DownPropertyButtonClick(object sender, EventArgs e)
		{
			this.UpdateDownPropertyButton();
			if (!downPropertyButton.Enabled) return;
			// Mirrors the up handler and swaps OrderNo with the row below. The enable check keeps
			// pos + 1 inside the list and off any read-only row.
			var list = (SortableList<PropListItem>)unamePropsSource.DataSource;
			int pos = unamePropsSource.Position;
			var temp = list[pos];
			int orderNo = temp.OrderNo;
			list[pos].OrderNo = list[pos + 1].OrderNo;
			list[pos + 1].OrderNo = orderNo;
			unamePropsSource.DataSource = new SortableList<PropListItem>(list.OrderBy(i => i.OrderNo).ToList());
			unamePropsSource.Position = pos + 1;
		}

		private void RemovePropertyButtonClick(object sender, EventArgs e)
		{
			this.UpdateRemovePropertyButton();
			if (!removePropertyButton.Enabled) return;

			// Asks for confirmation, with No as the default button.
			var result = MessageBox.Show(
				this, Config.Resources.Strings.ConfirmPropertyDeletion,
				Config.Resources.Strings.ConfirmDeletion,
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2,
				MainForm.CurrentCultureMessageBoxOptions
			);
			if (result != DialogResult.Yes) return;

			var list = (SortableList<PropListItem>)unamePropsSource.DataSource;
			int pos = unamePropsSource.Position;
			list.RemoveAt(pos);
			// After removing the last row, selects the new last row. An empty list gives -1.
			if (unamePropsSource.Count - 1 < pos) pos = unamePropsSource.Count - 1;
			unamePropsSource.Position = pos;
		}

		private void exampleTextGBox_Enter(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// On first entry into the combo, warns once if no schema was obtained during
		/// initialization.
		/// </summary>
		private void DefaultDomainComboEnter(object sender, System.EventArgs e)
		{
			if (defaultDomainWarningOnceShown) return;
			if (null != schema) return;

			defaultDomainWarningOnceShown = true;
			string msg = Config.Resources.Strings.FailedToGetADDomainsErrorMessage;
			MessageBox.Show(msg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout. The list box shows DisplayName and uses PropertyName as its value,
		/// unamePropsSource starts bound to the PropListItem type with Sort set to "OrderNo", and
		/// the domain combo allows picking from its items only.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureUserNameOptionsDialog));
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
			this.panel1 = new System.Windows.Forms.Panel();
			this.exampleTextCheck = new System.Windows.Forms.CheckBox();
			this.examleTextEdit = new System.Windows.Forms.TextBox();
			this.exampleTextApplyToAllWebButton = new System.Windows.Forms.Button();
			this.hintExampleTextLabel = new System.Windows.Forms.Label();
			this.customExampleTextLabel = new System.Windows.Forms.Label();
			this.buttonsControl = new ButtonsOkCancelApplyControl();
			this.DomainlessUsernameGBox.SuspendLayout();
			this.usernamePropertyGBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.unamePropsSource)).BeginInit();
			this.exampleTextGBox.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// DomainlessUsernameGBox
			// 
			resources.ApplyResources(this.DomainlessUsernameGBox, "DomainlessUsernameGBox");
			this.DomainlessUsernameGBox.Controls.Add(this.defaultDomainApplyToAllWebButton);
			this.DomainlessUsernameGBox.Controls.Add(this.defaultDomainCombo);
			this.DomainlessUsernameGBox.Controls.Add(this.defaultDomainLabel);
			this.DomainlessUsernameGBox.Controls.Add(this.domainlessUsernamePrompt);
			this.DomainlessUsernameGBox.Controls.Add(this.defaultDomainCheck);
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
			this.defaultDomainCombo.Enter += new System.EventHandler(this.DefaultDomainComboEnter);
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
			resources.ApplyResources(this.usernamePropertyGBox, "usernamePropertyGBox");
			this.usernamePropertyGBox.Controls.Add(this.removePropertyButton);
			this.usernamePropertyGBox.Controls.Add(this.addPropertyButton);
			this.usernamePropertyGBox.Controls.Add(this.downPropertyButton);
			this.usernamePropertyGBox.Controls.Add(this.upPropertyButton);
			this.usernamePropertyGBox.Controls.Add(this.propertiesLBox);
			this.usernamePropertyGBox.Controls.Add(this.usernamePropertyApplyToAllWebButton);
			this.usernamePropertyGBox.Controls.Add(this.usernamePropertyLabel);
			this.usernamePropertyGBox.Controls.Add(this.usernamePropertyPrompt);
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
			this.unamePropsSource.DataSource = typeof(PropListItem);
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
			resources.ApplyResources(this.exampleTextGBox, "exampleTextGBox");
			this.exampleTextGBox.Controls.Add(this.panel1);
			this.exampleTextGBox.Name = "exampleTextGBox";
			this.exampleTextGBox.TabStop = false;
			this.exampleTextGBox.Enter += new System.EventHandler(this.exampleTextGBox_Enter);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.exampleTextCheck);
			this.panel1.Controls.Add(this.examleTextEdit);
			this.panel1.Controls.Add(this.exampleTextApplyToAllWebButton);
			this.panel1.Controls.Add(this.hintExampleTextLabel);
			this.panel1.Controls.Add(this.customExampleTextLabel);
			this.panel1.Name = "panel1";
			// 
			// exampleTextCheck
			// 
			resources.ApplyResources(this.exampleTextCheck, "exampleTextCheck");
			this.exampleTextCheck.FlatAppearance.BorderSize = 0;
			this.exampleTextCheck.Name = "exampleTextCheck";
			this.exampleTextCheck.UseVisualStyleBackColor = true;
			this.exampleTextCheck.CheckedChanged += new System.EventHandler(this.ExampleTextCheckedChanged);
			// 
			// examleTextEdit
			// 
			resources.ApplyResources(this.examleTextEdit, "examleTextEdit");
			this.examleTextEdit.Name = "examleTextEdit";
			// 
			// exampleTextApplyToAllWebButton
			// 
			resources.ApplyResources(this.exampleTextApplyToAllWebButton, "exampleTextApplyToAllWebButton");
			this.exampleTextApplyToAllWebButton.Name = "exampleTextApplyToAllWebButton";
			this.exampleTextApplyToAllWebButton.UseVisualStyleBackColor = true;
			this.exampleTextApplyToAllWebButton.Click += new System.EventHandler(this.ExampleTextApplyToAllWebButtonClick);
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
			// buttonsControl
			// 
			resources.ApplyResources(this.buttonsControl, "buttonsControl");
			this.buttonsControl.Name = "buttonsControl";
			// 
			// ConfigureUserNameOptionsDialog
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
			this.Name = "ConfigureUserNameOptionsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.DomainlessUsernameGBox.ResumeLayout(false);
			this.DomainlessUsernameGBox.PerformLayout();
			this.usernamePropertyGBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.unamePropsSource)).EndInit();
			this.exampleTextGBox.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
