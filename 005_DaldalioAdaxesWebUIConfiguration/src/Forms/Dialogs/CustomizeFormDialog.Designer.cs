namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using Controls;
  using Utils;
  using WinForms.Common.Utils;

  using Strings = Resources.Strings;

  internal partial class CustomizeFormDialog
  {
    private ComponentResourceManager resources;
    private IContainer components;
    protected Button resetToDefaultsButton;
    protected Label navigationLinksLabel;
    protected CheckBox displayNavigationLinksCheckBox;
    protected Button propertyDownButton;
    protected Button propertyUpButton;
    protected Button deletePropertyButton;
    protected Button addPropertyButton;
    protected ListView propertyListView;
    protected ContextMenuStrip propertyListContextMenuStrip;
    protected WinForms.Common.Controls.ToolStripMenuItemEx propertyListAddStripMenuItem;
    protected WinForms.Common.Controls.ToolStripMenuItemEx propertyListDeleteStripMenuItem;
    protected ToolStripSeparator propertyListSeparatorMenuItem1;
    protected WinForms.Common.Controls.ToolStripMenuItemEx propertyListMoveUpStripMenuItem;
    protected WinForms.Common.Controls.ToolStripMenuItemEx propertyListMoveDownStripMenuItem;
    protected Label propertyListLabel;
    protected Button sectionDownButton;
    protected Button sectionUpButton;
    protected Button deleteSectionButton;
    protected Button editSectionButton;
    protected Button addSectionButton;
    protected ListView sectionListView;
    protected ContextMenuStrip sectionListContextMenuStrip;
    protected WinForms.Common.Controls.ToolStripMenuItemEx sectionListAddStripMenuItem;
    protected WinForms.Common.Controls.ToolStripMenuItemEx sectionListEditStripMenuItem;
    protected WinForms.Common.Controls.ToolStripMenuItemEx sectionListDeleteStripMenuItem;
    protected ToolStripSeparator sectionListSeparatorMenuItem1;
    protected WinForms.Common.Controls.ToolStripMenuItemEx sectionListMoveUpStripMenuItem;
    protected WinForms.Common.Controls.ToolStripMenuItemEx sectionListMoveDownStripMenuItem;
    protected Label sectionListLabel;
    protected Label titleLabel;
    protected ImageList upDownImageList;
    protected ImageList propertyImageList;
    private Controls.SectionParams.O365.O365SectionParametersControl o365SectionParametersControl;
    protected Controls.SectionParams.Members.MembersSectionParamsControl membersSectionParamsControl;
    protected Controls.SectionParams.MemberOf.MemberOfSectionParamsControl memberOfSectionParamsControl;
    protected Controls.SectionParams.Exchange.ExchangeSectionParametersControl exchangeSectionParametersControl;
    protected GroupBox additionalSectionDescriptionGroupBox;
    protected Label additionalSectionDescriptionLabel;
    protected Panel sectionPanel;
    protected Panel fieldSectionPanel;
    protected Panel objectControlPanel;
    protected Label selectSectionLabel;
    protected Button okButton;
    protected Button cancelButton;
    private TabPagePanel pageTabControl;
    private Timer timer;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      this.resources = new ComponentResourceManager(typeof(CustomizeFormDialog));
      this.timer = new Timer(this.components);
      this.okButton = new Button();
      this.cancelButton = new Button();
      this.titleLabel = new Label();
      this.pageTabControl = new TabPagePanel();
      this.upDownImageList = new ImageList();
      this.propertyImageList = new ImageList();
      this.resetToDefaultsButton = new Button();
      this.displayNavigationLinksCheckBox = new CheckBox();
      this.navigationLinksLabel = new Label();
      this.selectSectionLabel = new Label();
      this.propertyListView = new ListView();
      this.propertyListContextMenuStrip = new ContextMenuStrip();
      this.propertyListAddStripMenuItem = new WinForms.Common.Controls.ToolStripMenuItemEx();
      this.propertyListDeleteStripMenuItem = new WinForms.Common.Controls.ToolStripMenuItemEx();
      this.propertyListSeparatorMenuItem1 = new ToolStripSeparator();
      this.propertyListMoveUpStripMenuItem = new WinForms.Common.Controls.ToolStripMenuItemEx();
      this.propertyListMoveDownStripMenuItem = new WinForms.Common.Controls.ToolStripMenuItemEx();
      this.propertyListLabel = new Label();
      this.sectionListView = new ListView();
      this.sectionListContextMenuStrip = new ContextMenuStrip();
      this.sectionListAddStripMenuItem = new WinForms.Common.Controls.ToolStripMenuItemEx();
      this.sectionListEditStripMenuItem = new WinForms.Common.Controls.ToolStripMenuItemEx();
      this.sectionListDeleteStripMenuItem = new WinForms.Common.Controls.ToolStripMenuItemEx();
      this.sectionListSeparatorMenuItem1 = new ToolStripSeparator();
      this.sectionListMoveUpStripMenuItem = new WinForms.Common.Controls.ToolStripMenuItemEx();
      this.sectionListMoveDownStripMenuItem = new WinForms.Common.Controls.ToolStripMenuItemEx();
      this.sectionListLabel = new Label();
      this.propertyUpButton = new Button();
      this.propertyDownButton = new Button();
      this.deletePropertyButton = new Button();
      this.addPropertyButton = new Button();
      this.sectionDownButton = new Button();
      this.sectionUpButton = new Button();
      this.deleteSectionButton = new Button();
      this.editSectionButton = new Button();
      this.addSectionButton = new Button();
      this.o365SectionParametersControl = new Controls.SectionParams.O365.O365SectionParametersControl();
      this.membersSectionParamsControl = new Controls.SectionParams.Members.MembersSectionParamsControl();
      this.memberOfSectionParamsControl = new Controls.SectionParams.MemberOf.MemberOfSectionParamsControl();
      this.exchangeSectionParametersControl = new Controls.SectionParams.Exchange.ExchangeSectionParametersControl();
      this.additionalSectionDescriptionGroupBox = new GroupBox();
      this.additionalSectionDescriptionLabel = new Label();
      this.objectControlPanel = new Panel();
      this.sectionPanel = new Panel();
      this.fieldSectionPanel = new Panel();
      this.o365SectionParametersControl.SuspendLayout();
      this.membersSectionParamsControl.SuspendLayout();
      this.memberOfSectionParamsControl.SuspendLayout();
      this.exchangeSectionParametersControl.SuspendLayout();
      this.additionalSectionDescriptionGroupBox.SuspendLayout();
      this.sectionListContextMenuStrip.SuspendLayout();
      this.propertyListContextMenuStrip.SuspendLayout();
      this.pageTabControl.SuspendLayout();
      this.SuspendLayout();
      // 
      // okButton
      // 
      this.okButton.DialogResult = DialogResult.OK;
      this.okButton.Location = (Point)this.resources.GetObject("okButton.Location");
      this.okButton.Name = "okButton";
      this.okButton.Size = new Size(75, 23);
      this.okButton.TabIndex = 2;
      this.okButton.Text = Strings.Ok;
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // cancelButton
      // 
      this.cancelButton.DialogResult = DialogResult.Cancel;
      this.cancelButton.Location = (Point)this.resources.GetObject("cancelButton.Location");
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new Size(75, 23);
      this.cancelButton.TabIndex = 3;
      this.cancelButton.Text = Strings.Cancel;
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // pageTabControl
      // 
      this.pageTabControl.Controls.Add(this.objectControlPanel);
      this.pageTabControl.Location = (Point)this.resources.GetObject("pageTabControl.Location");
      this.pageTabControl.Name = "pageTabControl";
      this.pageTabControl.Size = new Size(466, 407);
      this.pageTabControl.TabIndex = 0;
      // 
      // titleLabel
      // 
      this.titleLabel.Location = new Point(10, 13);
      this.titleLabel.Name = "propertyNameLabel";
      this.titleLabel.AutoSize = false;
      this.titleLabel.Size = (Size)this.resources.GetObject("titleLabel.Size");
      this.titleLabel.TabIndex = 0;
      this.titleLabel.Text = this.resources.GetString("titleLabel.Text");
      // 
      // objectControlPanel
      // 
      this.objectControlPanel.BackColor = Color.Transparent;
      this.objectControlPanel.Controls.Add(this.sectionDownButton);
      this.objectControlPanel.Controls.Add(this.sectionUpButton);
      this.objectControlPanel.Controls.Add(this.deleteSectionButton);
      this.objectControlPanel.Controls.Add(this.editSectionButton);
      this.objectControlPanel.Controls.Add(this.addSectionButton);
      this.objectControlPanel.Controls.Add(this.sectionListView);
      this.objectControlPanel.Controls.Add(this.sectionListLabel);
      this.objectControlPanel.Controls.Add(this.sectionPanel);
      this.objectControlPanel.Controls.Add(this.selectSectionLabel);
      this.objectControlPanel.Controls.Add(this.resetToDefaultsButton);
      this.objectControlPanel.Controls.Add(this.displayNavigationLinksCheckBox);
      this.objectControlPanel.Controls.Add(this.navigationLinksLabel);
      this.objectControlPanel.Location = (Point)this.resources.GetObject("objectControlPanel.Location");
      this.objectControlPanel.TabIndex = 5;
      this.objectControlPanel.Size = new Size(451, 407);
      // 
      // sectionPanel
      // 
      this.sectionPanel.BackColor = Color.Transparent;
      this.sectionPanel.Controls.Add(this.fieldSectionPanel);
      this.sectionPanel.Controls.Add(this.o365SectionParametersControl);
      this.sectionPanel.Controls.Add(this.membersSectionParamsControl);
      this.sectionPanel.Controls.Add(this.memberOfSectionParamsControl);
      this.sectionPanel.Controls.Add(this.exchangeSectionParametersControl);
      this.sectionPanel.Controls.Add(this.additionalSectionDescriptionGroupBox);
      this.sectionPanel.Location = new Point(0, 167);
      this.sectionPanel.TabIndex = 12;
      this.sectionPanel.Size = new Size(451, 153);
      // 
      // fieldSectionPanel
      // 
      this.fieldSectionPanel.BackColor = Color.Transparent;
      this.fieldSectionPanel.Controls.Add(this.propertyListView);
      this.fieldSectionPanel.Controls.Add(this.propertyListLabel);
      this.fieldSectionPanel.Controls.Add(this.propertyDownButton);
      this.fieldSectionPanel.Controls.Add(this.propertyUpButton);
      this.fieldSectionPanel.Controls.Add(this.deletePropertyButton);
      this.fieldSectionPanel.Controls.Add(this.addPropertyButton);
      this.fieldSectionPanel.Location = new Point(0, 0);
      this.fieldSectionPanel.TabIndex = 12;
      this.fieldSectionPanel.Size = new Size(451, 154);
      // 
      // upDownImageList
      // 
      this.upDownImageList.Images.Add(ResourceRetriever.GetImageResource("MoveUp.bmp"));
      this.upDownImageList.Images.Add(ResourceRetriever.GetImageResource("MoveDown.bmp"));
      this.upDownImageList.TransparentColor = Color.Black;
      // 
      // propertyImageList
      // 
      this.propertyImageList.Images.Add(ResourceRetriever.GetImageResource("Property.Text.bmp"));
      this.propertyImageList.Images.Add(ResourceRetriever.GetImageResource("Property.Binary.bmp"));
      this.propertyImageList.TransparentColor = Color.Black;
      // 
      // resetToDefaultsButton
      // 
      this.resetToDefaultsButton.Location = (Point)this.resources.GetObject("resetToDefaultsButton.Location");
      this.resetToDefaultsButton.Name = "resetToDefaultsButton";
      this.resetToDefaultsButton.Size = (Size)this.resources.GetObject("resetToDefaultsButton.Size");
      this.resetToDefaultsButton.TabIndex = 19;
      this.resetToDefaultsButton.Text = Strings.ResetToDefaults;
      this.resetToDefaultsButton.UseVisualStyleBackColor = true;
      this.resetToDefaultsButton.Click += this.ResetToDefaultsButtonClick;
      // 
      // displayNavigationLinksCheckBox
      // 
      this.displayNavigationLinksCheckBox.AutoSize = true;
      this.displayNavigationLinksCheckBox.BackColor = Color.Transparent;
      this.displayNavigationLinksCheckBox.Location = new Point(7, 323);
      this.displayNavigationLinksCheckBox.Name = "displayNavigationLinksCheckBox";
      this.displayNavigationLinksCheckBox.Size = new Size(178, 17);
      this.displayNavigationLinksCheckBox.TabIndex = 18;
      this.displayNavigationLinksCheckBox.Text = this.resources.GetString("displayNavigationLinksCheckBox.Text");
      this.displayNavigationLinksCheckBox.UseVisualStyleBackColor = true;
      // 
      // navigationLinksLabel
      // 
      this.navigationLinksLabel.BackColor = Color.Transparent;
      this.navigationLinksLabel.ForeColor = ColorUtils.FadedWindowTextColor;
      this.navigationLinksLabel.Location = new Point(23, 340);
      this.navigationLinksLabel.Name = "createNavigationLinksLabel";
      this.navigationLinksLabel.Size = new Size(413, 28);
      this.navigationLinksLabel.TabIndex = 17;
      this.navigationLinksLabel.Text = this.resources.GetString("navigationLinksLabel.Text");
      // 
      // selectSectionLabel
      // 
      this.selectSectionLabel.BackColor = Color.Transparent;
      this.selectSectionLabel.Location = new Point(0, 167);
      this.selectSectionLabel.Name = "sectionListLabel";
      this.selectSectionLabel.Size = new Size(451, 153);
      this.selectSectionLabel.TabIndex = 16;
      this.selectSectionLabel.Text = this.resources.GetString("selectSectionMessage");
      this.selectSectionLabel.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // propertyDownButton
      // 
      this.propertyDownButton.ImageIndex = 1;
      this.propertyDownButton.ImageList = this.upDownImageList;
      this.propertyDownButton.Location = new Point(414, 129);
      this.propertyDownButton.Name = "propertyDownButton";
      this.propertyDownButton.Size = new Size(35, 23);
      this.propertyDownButton.TabIndex = 16;
      this.propertyDownButton.UseVisualStyleBackColor = true;
      this.propertyDownButton.Click += this.PropertyDownButtonClick;
      // 
      // propertyUpButton
      // 
      this.propertyUpButton.ImageIndex = 0;
      this.propertyUpButton.ImageList = this.upDownImageList;
      this.propertyUpButton.Location = new Point(374, 129);
      this.propertyUpButton.Name = "propertyUpButton";
      this.propertyUpButton.Size = new Size(35, 23);
      this.propertyUpButton.TabIndex = 15;
      this.propertyUpButton.UseVisualStyleBackColor = true;
      this.propertyUpButton.Click += this.PropertyUpButtonClick;
      // 
      // deletePropertyButton
      // 
      this.deletePropertyButton.Location = (Point)this.resources.GetObject("deletePropertyButton.Location");
      this.deletePropertyButton.Name = "deletePropertyButton";
      this.deletePropertyButton.Size = (Size)this.resources.GetObject("deletePropertyButton.Size");
      this.deletePropertyButton.TabIndex = 14;
      this.deletePropertyButton.Text = Strings.Delete;
      this.deletePropertyButton.UseVisualStyleBackColor = true;
      this.deletePropertyButton.Click += this.DeletePropertyButtonClick;
      // 
      // addPropertyButton
      // 
      this.addPropertyButton.Location = (Point)this.resources.GetObject("addPropertyButton.Location");
      this.addPropertyButton.Name = "addPropertyButton";
      this.addPropertyButton.Size = (Size)this.resources.GetObject("addPropertyButton.Size");
      this.addPropertyButton.TabIndex = 13;
      this.addPropertyButton.Text = Strings.Add;
      this.addPropertyButton.UseVisualStyleBackColor = true;
      this.addPropertyButton.Click += this.AddPropertyButtonClick;
      // 
      // sectionDownButton
      // 
      this.sectionDownButton.ImageIndex = 1;
      this.sectionDownButton.ImageList = this.upDownImageList;
      this.sectionDownButton.Location = new Point(414, 143);
      this.sectionDownButton.Name = "sectionDownButton";
      this.sectionDownButton.Size = new Size(35, 23);
      this.sectionDownButton.TabIndex = 11;
      this.sectionDownButton.UseVisualStyleBackColor = true;
      this.sectionDownButton.Click += this.SectionDownButtonClick;
      // 
      // sectionUpButton
      // 
      this.sectionUpButton.ImageIndex = 0;
      this.sectionUpButton.ImageList = this.upDownImageList;
      this.sectionUpButton.Location = new Point(374, 143);
      this.sectionUpButton.Name = "sectionUpButton";
      this.sectionUpButton.Size = new Size(35, 23);
      this.sectionUpButton.TabIndex = 10;
      this.sectionUpButton.UseVisualStyleBackColor = true;
      this.sectionUpButton.Click += this.SectionUpButtonClick;
      // 
      // deleteSectionButton
      // 
      this.deleteSectionButton.Location = (Point)this.resources.GetObject("deleteSectionButton.Location");
      this.deleteSectionButton.Name = "deleteSectionButton";
      this.deleteSectionButton.Size = (Size)this.resources.GetObject("deleteSectionButton.Size");
      this.deleteSectionButton.TabIndex = 9;
      this.deleteSectionButton.Text = Strings.Delete;
      this.deleteSectionButton.UseVisualStyleBackColor = true;
      this.deleteSectionButton.Click += this.DeleteSectionButtonClick;
      // 
      // editSectionButton
      // 
      this.editSectionButton.Location = (Point)this.resources.GetObject("editSectionButton.Location");
      this.editSectionButton.Name = "editSectionButton";
      this.editSectionButton.Size = (Size)this.resources.GetObject("editSectionButton.Size");
      this.editSectionButton.TabIndex = 8;
      this.editSectionButton.Text = Strings.Edit;
      this.editSectionButton.UseVisualStyleBackColor = true;
      this.editSectionButton.Click += this.EditSectionButtonClick;
      // 
      // addSectionButton
      // 
      this.addSectionButton.Location = (Point)this.resources.GetObject("addSectionButton.Location");
      this.addSectionButton.Name = "addSectionButton";
      this.addSectionButton.Size = (Size)this.resources.GetObject("addSectionButton.Size");
      this.addSectionButton.TabIndex = 7;
      this.addSectionButton.Text = Strings.Add;
      this.addSectionButton.UseVisualStyleBackColor = true;
      this.addSectionButton.Click += this.AddSectionButtonClick;
      // 
      // propertyListView
      // 
      this.propertyListView.ContextMenuStrip = this.propertyListContextMenuStrip;
      this.propertyListView.HeaderStyle = ColumnHeaderStyle.None;
      this.propertyListView.HideSelection = false;
      this.propertyListView.Location = new Point(7, 18);
      this.propertyListView.Name = "propertyListView";
      this.propertyListView.Size = new Size(442, 106);
      this.propertyListView.SmallImageList = this.propertyImageList;
      this.propertyListView.TabIndex = 12;
      this.propertyListView.UseCompatibleStateImageBehavior = false;
      this.propertyListView.View = View.Details;
      this.propertyListView.Columns.Add(string.Empty, this.propertyListView.Width - SystemInformation.VerticalScrollBarWidth - 4);
      this.propertyListView.SelectedIndexChanged += this.PropertyListViewSelectedIndexChanged;
      this.propertyListView.KeyUp += this.PropertyListViewOnKeyUp;
      this.propertyListView.MouseMove += this.PropListView_MouseMove;
      this.propertyListView.MouseUp += this.PropertyListView_MouseUp;
      this.propertyListView.MouseDoubleClick += this.PropertyListView_MouseDoubleClick;
      // 
      // propertyListAddStripMenuItem
      // 
      this.propertyListAddStripMenuItem.Name = "propertyListAddStripMenuItem";
      this.propertyListAddStripMenuItem.Text = Strings.Add;
      this.propertyListAddStripMenuItem.ShortcutKeys = Keys.Control | Keys.A;
      this.propertyListAddStripMenuItem.ShowShortcutKeys = true;
      this.propertyListAddStripMenuItem.Click += this.AddPropertyButtonClick;
      // 
      // propertyListDeleteStripMenuItem
      // 
      this.propertyListDeleteStripMenuItem.Name = "propertyListDeleteStripMenuItem";
      this.propertyListDeleteStripMenuItem.Text = Strings.Delete;
      this.propertyListDeleteStripMenuItem.ShortcutKeys = Keys.Delete;
      this.propertyListDeleteStripMenuItem.ShowShortcutKeys = true;
      this.propertyListDeleteStripMenuItem.Click += this.DeletePropertyButtonClick;
      // 
      // propertyListMoveUpStripMenuItem
      // 
      this.propertyListMoveUpStripMenuItem.Name = "propertyListMoveUpStripMenuItem";
      this.propertyListMoveUpStripMenuItem.Text = Strings.MoveUp;
      this.propertyListMoveUpStripMenuItem.ShortcutKeys = Keys.Control | Keys.Up;
      this.propertyListMoveUpStripMenuItem.ShowShortcutKeys = true;
      this.propertyListMoveUpStripMenuItem.Click += this.PropertyUpButtonClick;
      // 
      // propertyListMoveDownStripMenuItem
      // 
      this.propertyListMoveDownStripMenuItem.Name = "propertyListMoveDownStripMenuItem";
      this.propertyListMoveDownStripMenuItem.Text = Strings.MoveDown;
      this.propertyListMoveDownStripMenuItem.ShortcutKeys = Keys.Control | Keys.Down;
      this.propertyListMoveDownStripMenuItem.ShowShortcutKeys = true;
      this.propertyListMoveDownStripMenuItem.Click += this.PropertyDownButtonClick;
      // 
      // propertyListContextMenuStrip
      // 
      this.propertyListContextMenuStrip.Items.AddRange(new ToolStripItem[]
      {
        this.propertyListAddStripMenuItem,
        this.propertyListDeleteStripMenuItem,
        this.propertyListSeparatorMenuItem1,
        this.propertyListMoveUpStripMenuItem,
        this.propertyListMoveDownStripMenuItem
      });
      this.propertyListContextMenuStrip.Name = "propertyListContextMenuStrip";
      this.propertyListContextMenuStrip.Opening += this.PropertyListContextMenuStripOpening;
      // 
      // propertyListLabel
      // 
      this.propertyListLabel.BackColor = Color.Transparent;
      this.propertyListLabel.AutoSize = true;
      this.propertyListLabel.Location = new Point(5, 2);
      this.propertyListLabel.Name = "propertyListLabel";
      this.propertyListLabel.Size = new Size(366, 13);
      this.propertyListLabel.TabIndex = 2;
      this.propertyListLabel.Text = this.resources.GetString("propertyListLabel.Text");
      // 
      // sectionListView
      // 
      this.sectionListView.ContextMenuStrip = this.sectionListContextMenuStrip;
      this.sectionListView.FullRowSelect = true;
      this.sectionListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
      this.sectionListView.HideSelection = false;
      this.sectionListView.Location = new Point(7, 25);
      this.sectionListView.MultiSelect = false;
      this.sectionListView.Name = "sectionListView";
      this.sectionListView.Size = new Size(442, 113);
      this.sectionListView.TabIndex = 6;
      this.sectionListView.UseCompatibleStateImageBehavior = false;
      this.sectionListView.View = View.Details;
      this.sectionListView.Columns.Add(this.resources.GetString("sectionList.Section"), this.sectionListView.Width / 2);
      this.sectionListView.Columns.Add(this.resources.GetString("sectionList.Visibility"), this.sectionListView.Width / 2 - SystemInformation.VerticalScrollBarWidth - 3);
      this.sectionListView.ItemSelectionChanged += this.SectionListViewItemSelectionChanged;
      this.sectionListView.ItemActivate += this.SectionListViewItemActivate;
      // 
      // sectionListAddStripMenuItem
      // 
      this.sectionListAddStripMenuItem.Name = "sectionListAddStripMenuItem";
      this.sectionListAddStripMenuItem.Text = Strings.Add;
      this.sectionListAddStripMenuItem.ShortcutKeys = Keys.Control | Keys.A;
      this.sectionListAddStripMenuItem.ShowShortcutKeys = true;
      this.sectionListAddStripMenuItem.Click += this.AddSectionButtonClick;
      // 
      // sectionListEditStripMenuItem
      // 
      this.sectionListEditStripMenuItem.Name = "sectionListEditStripMenuItem";
      this.sectionListEditStripMenuItem.Text = Strings.Edit;
      this.sectionListEditStripMenuItem.ShortcutKeys = Keys.Control | Keys.E;
      this.sectionListEditStripMenuItem.ShowShortcutKeys = true;
      this.sectionListEditStripMenuItem.Click += this.EditSectionButtonClick;
      // 
      // sectionListDeleteStripMenuItem
      // 
      this.sectionListDeleteStripMenuItem.Name = "sectionListDeleteStripMenuItem";
      this.sectionListDeleteStripMenuItem.Text = Strings.Delete;
      this.sectionListDeleteStripMenuItem.ShortcutKeys = Keys.Delete;
      this.sectionListDeleteStripMenuItem.ShowShortcutKeys = true;
      this.sectionListDeleteStripMenuItem.Click += this.DeleteSectionButtonClick;
      // 
      // sectionListMoveUpStripMenuItem
      // 
      this.sectionListMoveUpStripMenuItem.Name = "sectionListMoveUpStripMenuItem";
      this.sectionListMoveUpStripMenuItem.Text = Strings.MoveUp;
      this.sectionListMoveUpStripMenuItem.ShortcutKeys = Keys.Control | Keys.Up;
      this.sectionListMoveUpStripMenuItem.ShowShortcutKeys = true;
      this.sectionListMoveUpStripMenuItem.Click += this.SectionUpButtonClick;
      // 
      // sectionListMoveDownStripMenuItem
      // 
      this.sectionListMoveDownStripMenuItem.Name = "sectionListMoveDownStripMenuItem";
      this.sectionListMoveDownStripMenuItem.Text = Strings.MoveDown;
      this.sectionListMoveDownStripMenuItem.ShortcutKeys = Keys.Control | Keys.Down;
      this.sectionListMoveDownStripMenuItem.ShowShortcutKeys = true;
      this.sectionListMoveDownStripMenuItem.Click += this.SectionDownButtonClick;
      // 
      // sectionListContextMenuStrip
      // 
      this.sectionListContextMenuStrip.Items.AddRange(new ToolStripItem[]
      {
        this.sectionListAddStripMenuItem,
        this.sectionListEditStripMenuItem,
        this.sectionListDeleteStripMenuItem,
        this.sectionListSeparatorMenuItem1,
        this.sectionListMoveUpStripMenuItem,
        this.sectionListMoveDownStripMenuItem
      });
      this.sectionListContextMenuStrip.Name = "sectionListContextMenuStrip";
      this.sectionListContextMenuStrip.Opening += this.SectionListContextMenuStripOpening;
      // 
      // sectionListLabel
      // 
      this.sectionListLabel.BackColor = Color.Transparent;
      this.sectionListLabel.Location = new Point(5, 8);
      this.sectionListLabel.Name = "sectionListLabel";
      this.sectionListLabel.AutoSize = false;
      this.sectionListLabel.Size = new Size(430, 14);
      this.sectionListLabel.TabIndex = 0;
      this.sectionListLabel.Text = this.resources.GetString("sectionListLabel.Text");
      // 
      // exchangeSectionParametersControl
      // 
      this.exchangeSectionParametersControl.BackColor = Color.Transparent;
      this.exchangeSectionParametersControl.Location = new Point(7, 7);
      this.exchangeSectionParametersControl.Name = "exchangeSectionParametersControl";
      this.exchangeSectionParametersControl.Size = new Size(442, 134);
      this.exchangeSectionParametersControl.TabIndex = 7;
      this.exchangeSectionParametersControl.TabStop = true;
      // 
      // o365SectionParametersControl
      // 
      this.o365SectionParametersControl.BackColor = Color.Transparent;
      this.o365SectionParametersControl.Location = new Point(7, 7);
      this.o365SectionParametersControl.Name = "o365SectionParametersControl";
      this.o365SectionParametersControl.Size = new Size(442, 134);
      this.o365SectionParametersControl.TabIndex = 7;
      this.o365SectionParametersControl.TabStop = true;
      this.o365SectionParametersControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      // 
      // membersSectionParamsControl
      // 
      this.membersSectionParamsControl.BackColor = Color.Transparent;
      this.membersSectionParamsControl.Location = new Point(7, 7);
      this.membersSectionParamsControl.Name = "membersSectionParamsControl";
      this.membersSectionParamsControl.Size = new Size(442, 134);
      this.membersSectionParamsControl.TabIndex = 7;
      this.membersSectionParamsControl.TabStop = true;
      this.membersSectionParamsControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      // 
      // memberOfSectionParamsControl
      // 
      this.memberOfSectionParamsControl.BackColor = Color.Transparent;
      this.memberOfSectionParamsControl.Location = new Point(7, 7);
      this.memberOfSectionParamsControl.Name = "memberOfSectionParamsControl";
      this.memberOfSectionParamsControl.Size = new Size(442, 134);
      this.memberOfSectionParamsControl.TabIndex = 7;
      this.memberOfSectionParamsControl.TabStop = true;
      this.memberOfSectionParamsControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      // 
      // additionalSectionDescriptionGroupBox
      // 
      this.additionalSectionDescriptionGroupBox.BackColor = Color.Transparent;
      this.additionalSectionDescriptionGroupBox.Controls.Add(this.additionalSectionDescriptionLabel);
      this.additionalSectionDescriptionGroupBox.Location = new Point(7, 7);
      this.additionalSectionDescriptionGroupBox.Name = "additionalSectionDescriptionGroupBox";
      this.additionalSectionDescriptionGroupBox.Size = new Size(442, 134);
      this.additionalSectionDescriptionGroupBox.TabIndex = 12;
      this.additionalSectionDescriptionGroupBox.TabStop = false;
      this.additionalSectionDescriptionGroupBox.Text = this.resources.GetString("additionalSectionDescriptionGroupBox.Text");
      // 
      // additionalSectionDescriptionLabel
      // 
      this.additionalSectionDescriptionLabel.Location = new Point(14, 24);
      this.additionalSectionDescriptionLabel.Name = "propertyNameLabel";
      this.additionalSectionDescriptionLabel.Size = new Size(405, 104);
      this.additionalSectionDescriptionLabel.TabIndex = 0;
      this.additionalSectionDescriptionLabel.Text = this.resources.GetString("additionalSectionDescriptionLabel.Text");
      // 
      // CustomizeFormDialog
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AcceptButton = this.okButton;
      this.CancelButton = this.cancelButton;
      this.ClientSize = (Size)this.resources.GetObject("customizeFormDialog.Size");
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.titleLabel);
      this.Controls.Add(this.pageTabControl);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CustomizeFormDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = this.resources.GetString("caption.Text");
      this.exchangeSectionParametersControl.ResumeLayout(false);
      this.exchangeSectionParametersControl.PerformLayout();
      this.membersSectionParamsControl.ResumeLayout(false);
      this.membersSectionParamsControl.PerformLayout();
      this.memberOfSectionParamsControl.ResumeLayout(false);
      this.memberOfSectionParamsControl.PerformLayout();
      this.o365SectionParametersControl.ResumeLayout(false);
      this.o365SectionParametersControl.PerformLayout();
      this.sectionListContextMenuStrip.ResumeLayout();
      this.propertyListContextMenuStrip.ResumeLayout();
      this.pageTabControl.ResumeLayout(false);
      this.pageTabControl.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
