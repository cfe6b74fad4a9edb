namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.LogonHours
{
   partial class LogonHoursControl
   {
      #region Component Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogonHoursControl));
         this.containerPanel = new System.Windows.Forms.Panel();
         this.radioContainerPanel = new System.Windows.Forms.Panel();
         this.deniedPanel = new System.Windows.Forms.Panel();
         this.logonDeniedRb = new System.Windows.Forms.RadioButton();
         this.logonDeniedPanel = new System.Windows.Forms.Panel();
         this.permittedPanel = new System.Windows.Forms.Panel();
         this.logonPermittedRb = new System.Windows.Forms.RadioButton();
         this.logonPermittedPanel = new System.Windows.Forms.Panel();
         this.layout = new System.Windows.Forms.TableLayoutPanel();
         this.day7Button = new System.Windows.Forms.Button();
         this.day6Button = new System.Windows.Forms.Button();
         this.day5Button = new System.Windows.Forms.Button();
         this.day4Button = new System.Windows.Forms.Button();
         this.day3Button = new System.Windows.Forms.Button();
         this.day2Button = new System.Windows.Forms.Button();
         this.day1Button = new System.Windows.Forms.Button();
         this.imageList = new System.Windows.Forms.ImageList(this.components);
         this.h23Label = new System.Windows.Forms.Label();
         this.h22Label = new System.Windows.Forms.Label();
         this.h21Label = new System.Windows.Forms.Label();
         this.h20Label = new System.Windows.Forms.Label();
         this.h19Label = new System.Windows.Forms.Label();
         this.h18Label = new System.Windows.Forms.Label();
         this.h17Label = new System.Windows.Forms.Label();
         this.h16Label = new System.Windows.Forms.Label();
         this.h15Label = new System.Windows.Forms.Label();
         this.h14Label = new System.Windows.Forms.Label();
         this.h13Label = new System.Windows.Forms.Label();
         this.h11Label = new System.Windows.Forms.Label();
         this.h10Label = new System.Windows.Forms.Label();
         this.h09Label = new System.Windows.Forms.Label();
         this.h08Label = new System.Windows.Forms.Label();
         this.h07Label = new System.Windows.Forms.Label();
         this.h06Label = new System.Windows.Forms.Label();
         this.h05Label = new System.Windows.Forms.Label();
         this.h04Label = new System.Windows.Forms.Label();
         this.h03Label = new System.Windows.Forms.Label();
         this.h02Label = new System.Windows.Forms.Label();
         this.h01Label = new System.Windows.Forms.Label();
         this.h24Button = new System.Windows.Forms.Button();
         this.h23Button = new System.Windows.Forms.Button();
         this.h22Button = new System.Windows.Forms.Button();
         this.h21Button = new System.Windows.Forms.Button();
         this.h20Button = new System.Windows.Forms.Button();
         this.h19Button = new System.Windows.Forms.Button();
         this.h18Button = new System.Windows.Forms.Button();
         this.h17Button = new System.Windows.Forms.Button();
         this.h16Button = new System.Windows.Forms.Button();
         this.h15Button = new System.Windows.Forms.Button();
         this.h14Button = new System.Windows.Forms.Button();
         this.h13Button = new System.Windows.Forms.Button();
         this.h12Button = new System.Windows.Forms.Button();
         this.h11Button = new System.Windows.Forms.Button();
         this.h10Button = new System.Windows.Forms.Button();
         this.h09Button = new System.Windows.Forms.Button();
         this.h08Button = new System.Windows.Forms.Button();
         this.h07Button = new System.Windows.Forms.Button();
         this.h06Button = new System.Windows.Forms.Button();
         this.h05Button = new System.Windows.Forms.Button();
         this.h04Button = new System.Windows.Forms.Button();
         this.h03Button = new System.Windows.Forms.Button();
         this.h02Button = new System.Windows.Forms.Button();
         this.h01Button = new System.Windows.Forms.Button();
         this.row0col00Panel = new System.Windows.Forms.Panel();
         this.row0col01Panel = new System.Windows.Forms.Panel();
         this.row0col02Panel = new System.Windows.Forms.Panel();
         this.row0col03Panel = new System.Windows.Forms.Panel();
         this.row0col04Panel = new System.Windows.Forms.Panel();
         this.row0col05Panel = new System.Windows.Forms.Panel();
         this.row0col06Panel = new System.Windows.Forms.Panel();
         this.row0col07Panel = new System.Windows.Forms.Panel();
         this.row0col08Panel = new System.Windows.Forms.Panel();
         this.row0col09Panel = new System.Windows.Forms.Panel();
         this.row0col10Panel = new System.Windows.Forms.Panel();
         this.row0col11Panel = new System.Windows.Forms.Panel();
         this.row0col12Panel = new System.Windows.Forms.Panel();
         this.row0col13Panel = new System.Windows.Forms.Panel();
         this.row0col14Panel = new System.Windows.Forms.Panel();
         this.row0col15Panel = new System.Windows.Forms.Panel();
         this.row0col16Panel = new System.Windows.Forms.Panel();
         this.row0col17Panel = new System.Windows.Forms.Panel();
         this.row0col18Panel = new System.Windows.Forms.Panel();
         this.row0col19Panel = new System.Windows.Forms.Panel();
         this.row0col20Panel = new System.Windows.Forms.Panel();
         this.row0col21Panel = new System.Windows.Forms.Panel();
         this.row0col22Panel = new System.Windows.Forms.Panel();
         this.row0col23Panel = new System.Windows.Forms.Panel();
         this.row1col00Panel = new System.Windows.Forms.Panel();
         this.row1col01Panel = new System.Windows.Forms.Panel();
         this.row1col02Panel = new System.Windows.Forms.Panel();
         this.row1col03Panel = new System.Windows.Forms.Panel();
         this.row1col04Panel = new System.Windows.Forms.Panel();
         this.row1col05Panel = new System.Windows.Forms.Panel();
         this.row1col06Panel = new System.Windows.Forms.Panel();
         this.row1col07Panel = new System.Windows.Forms.Panel();
         this.row1col08Panel = new System.Windows.Forms.Panel();
         this.row1col09Panel = new System.Windows.Forms.Panel();
         this.row1col10Panel = new System.Windows.Forms.Panel();
         this.row1col11Panel = new System.Windows.Forms.Panel();
         this.row1col12Panel = new System.Windows.Forms.Panel();
         this.row1col13Panel = new System.Windows.Forms.Panel();
         this.row1col14Panel = new System.Windows.Forms.Panel();
         this.row1col15Panel = new System.Windows.Forms.Panel();
         this.row1col16Panel = new System.Windows.Forms.Panel();
         this.row1col17Panel = new System.Windows.Forms.Panel();
         this.row1col18Panel = new System.Windows.Forms.Panel();
         this.row1col19Panel = new System.Windows.Forms.Panel();
         this.row1col20Panel = new System.Windows.Forms.Panel();
         this.row1col21Panel = new System.Windows.Forms.Panel();
         this.row1col22Panel = new System.Windows.Forms.Panel();
         this.row1col23Panel = new System.Windows.Forms.Panel();
         this.row2col00Panel = new System.Windows.Forms.Panel();
         this.row2col01Panel = new System.Windows.Forms.Panel();
         this.row2col02Panel = new System.Windows.Forms.Panel();
         this.row2col03Panel = new System.Windows.Forms.Panel();
         this.row2col04Panel = new System.Windows.Forms.Panel();
         this.row2col05Panel = new System.Windows.Forms.Panel();
         this.row2col06Panel = new System.Windows.Forms.Panel();
         this.row2col07Panel = new System.Windows.Forms.Panel();
         this.row2col08Panel = new System.Windows.Forms.Panel();
         this.row2col09Panel = new System.Windows.Forms.Panel();
         this.row2col10Panel = new System.Windows.Forms.Panel();
         this.row2col11Panel = new System.Windows.Forms.Panel();
         this.row2col12Panel = new System.Windows.Forms.Panel();
         this.row2col13Panel = new System.Windows.Forms.Panel();
         this.row2col14Panel = new System.Windows.Forms.Panel();
         this.row2col15Panel = new System.Windows.Forms.Panel();
         this.row2col16Panel = new System.Windows.Forms.Panel();
         this.row2col17Panel = new System.Windows.Forms.Panel();
         this.row2col18Panel = new System.Windows.Forms.Panel();
         this.row2col19Panel = new System.Windows.Forms.Panel();
         this.row2col20Panel = new System.Windows.Forms.Panel();
         this.row2col21Panel = new System.Windows.Forms.Panel();
         this.row2col22Panel = new System.Windows.Forms.Panel();
         this.row2col23Panel = new System.Windows.Forms.Panel();
         this.row3col00Panel = new System.Windows.Forms.Panel();
         this.row3col01Panel = new System.Windows.Forms.Panel();
         this.row3col02Panel = new System.Windows.Forms.Panel();
         this.row3col03Panel = new System.Windows.Forms.Panel();
         this.row3col04Panel = new System.Windows.Forms.Panel();
         this.row3col05Panel = new System.Windows.Forms.Panel();
         this.row3col06Panel = new System.Windows.Forms.Panel();
         this.row3col07Panel = new System.Windows.Forms.Panel();
         this.row3col08Panel = new System.Windows.Forms.Panel();
         this.row3col09Panel = new System.Windows.Forms.Panel();
         this.row3col10Panel = new System.Windows.Forms.Panel();
         this.row3col11Panel = new System.Windows.Forms.Panel();
         this.row3col12Panel = new System.Windows.Forms.Panel();
         this.row3col13Panel = new System.Windows.Forms.Panel();
         this.row3col14Panel = new System.Windows.Forms.Panel();
         this.row3col15Panel = new System.Windows.Forms.Panel();
         this.row3col16Panel = new System.Windows.Forms.Panel();
         this.row3col17Panel = new System.Windows.Forms.Panel();
         this.row3col18Panel = new System.Windows.Forms.Panel();
         this.row3col19Panel = new System.Windows.Forms.Panel();
         this.row3col20Panel = new System.Windows.Forms.Panel();
         this.row3col21Panel = new System.Windows.Forms.Panel();
         this.row3col22Panel = new System.Windows.Forms.Panel();
         this.row3col23Panel = new System.Windows.Forms.Panel();
         this.row4col00Panel = new System.Windows.Forms.Panel();
         this.row4col01Panel = new System.Windows.Forms.Panel();
         this.row4col02Panel = new System.Windows.Forms.Panel();
         this.row4col03Panel = new System.Windows.Forms.Panel();
         this.row4col04Panel = new System.Windows.Forms.Panel();
         this.row4col05Panel = new System.Windows.Forms.Panel();
         this.row4col06Panel = new System.Windows.Forms.Panel();
         this.row4col07Panel = new System.Windows.Forms.Panel();
         this.row4col08Panel = new System.Windows.Forms.Panel();
         this.row4col09Panel = new System.Windows.Forms.Panel();
         this.row4col10Panel = new System.Windows.Forms.Panel();
         this.row4col11Panel = new System.Windows.Forms.Panel();
         this.row4col12Panel = new System.Windows.Forms.Panel();
         this.row4col13Panel = new System.Windows.Forms.Panel();
         this.row4col14Panel = new System.Windows.Forms.Panel();
         this.row4col15Panel = new System.Windows.Forms.Panel();
         this.row4col16Panel = new System.Windows.Forms.Panel();
         this.row4col17Panel = new System.Windows.Forms.Panel();
         this.row4col18Panel = new System.Windows.Forms.Panel();
         this.row4col19Panel = new System.Windows.Forms.Panel();
         this.row4col20Panel = new System.Windows.Forms.Panel();
         this.row4col21Panel = new System.Windows.Forms.Panel();
         this.row4col22Panel = new System.Windows.Forms.Panel();
         this.row4col23Panel = new System.Windows.Forms.Panel();
         this.row5col00Panel = new System.Windows.Forms.Panel();
         this.row5col01Panel = new System.Windows.Forms.Panel();
         this.row5col02Panel = new System.Windows.Forms.Panel();
         this.row5col03Panel = new System.Windows.Forms.Panel();
         this.row5col04Panel = new System.Windows.Forms.Panel();
         this.row5col05Panel = new System.Windows.Forms.Panel();
         this.row5col06Panel = new System.Windows.Forms.Panel();
         this.row5col07Panel = new System.Windows.Forms.Panel();
         this.row5col08Panel = new System.Windows.Forms.Panel();
         this.row5col09Panel = new System.Windows.Forms.Panel();
         this.row5col10Panel = new System.Windows.Forms.Panel();
         this.row5col11Panel = new System.Windows.Forms.Panel();
         this.row5col12Panel = new System.Windows.Forms.Panel();
         this.row5col13Panel = new System.Windows.Forms.Panel();
         this.row5col14Panel = new System.Windows.Forms.Panel();
         this.row5col15Panel = new System.Windows.Forms.Panel();
         this.row5col16Panel = new System.Windows.Forms.Panel();
         this.row5col17Panel = new System.Windows.Forms.Panel();
         this.row5col18Panel = new System.Windows.Forms.Panel();
         this.row5col19Panel = new System.Windows.Forms.Panel();
         this.row5col20Panel = new System.Windows.Forms.Panel();
         this.row5col21Panel = new System.Windows.Forms.Panel();
         this.row5col22Panel = new System.Windows.Forms.Panel();
         this.row5col23Panel = new System.Windows.Forms.Panel();
         this.row6col00Panel = new System.Windows.Forms.Panel();
         this.row6col01Panel = new System.Windows.Forms.Panel();
         this.row6col02Panel = new System.Windows.Forms.Panel();
         this.row6col03Panel = new System.Windows.Forms.Panel();
         this.row6col04Panel = new System.Windows.Forms.Panel();
         this.row6col05Panel = new System.Windows.Forms.Panel();
         this.row6col06Panel = new System.Windows.Forms.Panel();
         this.row6col07Panel = new System.Windows.Forms.Panel();
         this.row6col08Panel = new System.Windows.Forms.Panel();
         this.row6col09Panel = new System.Windows.Forms.Panel();
         this.row6col10Panel = new System.Windows.Forms.Panel();
         this.row6col11Panel = new System.Windows.Forms.Panel();
         this.row6col12Panel = new System.Windows.Forms.Panel();
         this.row6col13Panel = new System.Windows.Forms.Panel();
         this.row6col14Panel = new System.Windows.Forms.Panel();
         this.row6col15Panel = new System.Windows.Forms.Panel();
         this.row6col16Panel = new System.Windows.Forms.Panel();
         this.row6col17Panel = new System.Windows.Forms.Panel();
         this.row6col18Panel = new System.Windows.Forms.Panel();
         this.row6col19Panel = new System.Windows.Forms.Panel();
         this.row6col20Panel = new System.Windows.Forms.Panel();
         this.row6col21Panel = new System.Windows.Forms.Panel();
         this.row6col22Panel = new System.Windows.Forms.Panel();
         this.row6col23Panel = new System.Windows.Forms.Panel();
         this.allButton = new System.Windows.Forms.Button();
         this.selectionDescriptionPanel = new System.Windows.Forms.Panel();
         this.selectionDescriptionLabel = new System.Windows.Forms.Label();
         this.toolTip = new System.Windows.Forms.ToolTip(this.components);
         this.h24Label = new System.Windows.Forms.Label();
         this.h12Label = new System.Windows.Forms.Label();
         this.h00Label = new System.Windows.Forms.Label();
         this.containerPanel.SuspendLayout();
         this.radioContainerPanel.SuspendLayout();
         this.deniedPanel.SuspendLayout();
         this.permittedPanel.SuspendLayout();
         this.layout.SuspendLayout();
         this.selectionDescriptionPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // containerPanel
         // 
         this.containerPanel.Controls.Add(this.radioContainerPanel);
         this.containerPanel.Controls.Add(this.layout);
         this.containerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.containerPanel.Location = new System.Drawing.Point(0, 0);
         this.containerPanel.Margin = new System.Windows.Forms.Padding(0);
         this.containerPanel.Name = "containerPanel";
         this.containerPanel.Size = new System.Drawing.Size(571, 276);
         this.containerPanel.TabIndex = 0;
         // 
         // radioContainerPanel
         // 
         this.radioContainerPanel.Controls.Add(this.deniedPanel);
         this.radioContainerPanel.Controls.Add(this.permittedPanel);
         this.radioContainerPanel.Location = new System.Drawing.Point(427, 66);
         this.radioContainerPanel.Name = "radioContainerPanel";
         this.radioContainerPanel.Size = new System.Drawing.Size(133, 124);
         this.radioContainerPanel.TabIndex = 7;
         // 
         // deniedPanel
         // 
         this.deniedPanel.Controls.Add(this.logonDeniedRb);
         this.deniedPanel.Controls.Add(this.logonDeniedPanel);
         this.deniedPanel.Location = new System.Drawing.Point(0, 38);
         this.deniedPanel.Name = "deniedPanel";
         this.deniedPanel.Size = new System.Drawing.Size(180, 46);
         this.deniedPanel.TabIndex = 0;
         // 
         // logonDeniedRb
         // 
         this.logonDeniedRb.AutoSize = true;
         this.logonDeniedRb.Location = new System.Drawing.Point(24, 4);
         this.logonDeniedRb.Name = "logonDeniedRb";
         this.logonDeniedRb.Size = new System.Drawing.Size(92, 17);
         this.logonDeniedRb.TabIndex = 172;
         this.logonDeniedRb.TabStop = true;
         this.logonDeniedRb.Text = "Logon Denied";
         this.logonDeniedRb.UseVisualStyleBackColor = true;
         // 
         // logonDeniedPanel
         // 
         this.logonDeniedPanel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.logonDeniedPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this.logonDeniedPanel.Location = new System.Drawing.Point(2, 1);
         this.logonDeniedPanel.Margin = new System.Windows.Forms.Padding(1);
         this.logonDeniedPanel.Name = "logonDeniedPanel";
         this.logonDeniedPanel.Size = new System.Drawing.Size(11, 23);
         this.logonDeniedPanel.TabIndex = 171;
         // 
         // permittedPanel
         // 
         this.permittedPanel.Controls.Add(this.logonPermittedRb);
         this.permittedPanel.Controls.Add(this.logonPermittedPanel);
         this.permittedPanel.Location = new System.Drawing.Point(0, 3);
         this.permittedPanel.Name = "permittedPanel";
         this.permittedPanel.Size = new System.Drawing.Size(180, 35);
         this.permittedPanel.TabIndex = 0;
         // 
         // logonPermittedRb
         // 
         this.logonPermittedRb.AutoSize = true;
         this.logonPermittedRb.Location = new System.Drawing.Point(24, 13);
         this.logonPermittedRb.Name = "logonPermittedRb";
         this.logonPermittedRb.Size = new System.Drawing.Size(102, 17);
         this.logonPermittedRb.TabIndex = 172;
         this.logonPermittedRb.TabStop = true;
         this.logonPermittedRb.Text = "Logon Permitted";
         this.logonPermittedRb.UseVisualStyleBackColor = true;
         // 
         // logonPermittedPanel
         // 
         this.logonPermittedPanel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.logonPermittedPanel.Location = new System.Drawing.Point(2, 10);
         this.logonPermittedPanel.Margin = new System.Windows.Forms.Padding(1);
         this.logonPermittedPanel.Name = "logonPermittedPanel";
         this.logonPermittedPanel.Size = new System.Drawing.Size(11, 23);
         this.logonPermittedPanel.TabIndex = 171;
         // 
         // layout
         // 
         this.layout.ColumnCount = 52;
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 75F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
         this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.layout.Controls.Add(this.day7Button, 0, 8);
         this.layout.Controls.Add(this.day6Button, 0, 7);
         this.layout.Controls.Add(this.day5Button, 0, 6);
         this.layout.Controls.Add(this.day4Button, 0, 5);
         this.layout.Controls.Add(this.day3Button, 0, 4);
         this.layout.Controls.Add(this.day2Button, 0, 3);
         this.layout.Controls.Add(this.day1Button, 0, 2);
         this.layout.Controls.Add(this.h24Label, 49, 0);
         this.layout.Controls.Add(this.h23Label, 47, 0);
         this.layout.Controls.Add(this.h22Label, 45, 0);
         this.layout.Controls.Add(this.h21Label, 43, 0);
         this.layout.Controls.Add(this.h20Label, 41, 0);
         this.layout.Controls.Add(this.h19Label, 39, 0);
         this.layout.Controls.Add(this.h18Label, 37, 0);
         this.layout.Controls.Add(this.h17Label, 35, 0);
         this.layout.Controls.Add(this.h16Label, 33, 0);
         this.layout.Controls.Add(this.h15Label, 31, 0);
         this.layout.Controls.Add(this.h14Label, 29, 0);
         this.layout.Controls.Add(this.h13Label, 27, 0);
         this.layout.Controls.Add(this.h12Label, 25, 0);
         this.layout.Controls.Add(this.h11Label, 23, 0);
         this.layout.Controls.Add(this.h10Label, 21, 0);
         this.layout.Controls.Add(this.h09Label, 19, 0);
         this.layout.Controls.Add(this.h08Label, 17, 0);
         this.layout.Controls.Add(this.h07Label, 15, 0);
         this.layout.Controls.Add(this.h06Label, 13, 0);
         this.layout.Controls.Add(this.h05Label, 11, 0);
         this.layout.Controls.Add(this.h04Label, 9, 0);
         this.layout.Controls.Add(this.h03Label, 7, 0);
         this.layout.Controls.Add(this.h02Label, 5, 0);
         this.layout.Controls.Add(this.h01Label, 3, 0);
         this.layout.Controls.Add(this.h00Label, 1, 0);
         this.layout.Controls.Add(this.h24Button, 48, 1);
         this.layout.Controls.Add(this.h23Button, 46, 1);
         this.layout.Controls.Add(this.h22Button, 44, 1);
         this.layout.Controls.Add(this.h21Button, 42, 1);
         this.layout.Controls.Add(this.h20Button, 40, 1);
         this.layout.Controls.Add(this.h19Button, 38, 1);
         this.layout.Controls.Add(this.h18Button, 36, 1);
         this.layout.Controls.Add(this.h17Button, 34, 1);
         this.layout.Controls.Add(this.h16Button, 32, 1);
         this.layout.Controls.Add(this.h15Button, 30, 1);
         this.layout.Controls.Add(this.h14Button, 28, 1);
         this.layout.Controls.Add(this.h13Button, 26, 1);
         this.layout.Controls.Add(this.h12Button, 24, 1);
         this.layout.Controls.Add(this.h11Button, 22, 1);
         this.layout.Controls.Add(this.h10Button, 20, 1);
         this.layout.Controls.Add(this.h09Button, 18, 1);
         this.layout.Controls.Add(this.h08Button, 16, 1);
         this.layout.Controls.Add(this.h07Button, 14, 1);
         this.layout.Controls.Add(this.h06Button, 12, 1);
         this.layout.Controls.Add(this.h05Button, 10, 1);
         this.layout.Controls.Add(this.h04Button, 8, 1);
         this.layout.Controls.Add(this.h03Button, 6, 1);
         this.layout.Controls.Add(this.h02Button, 4, 1);
         this.layout.Controls.Add(this.h01Button, 2, 1);
         this.layout.Controls.Add(this.row0col00Panel, 2, 2);
         this.layout.Controls.Add(this.row0col01Panel, 4, 2);
         this.layout.Controls.Add(this.row0col02Panel, 6, 2);
         this.layout.Controls.Add(this.row0col03Panel, 8, 2);
         this.layout.Controls.Add(this.row0col04Panel, 10, 2);
         this.layout.Controls.Add(this.row0col05Panel, 12, 2);
         this.layout.Controls.Add(this.row0col06Panel, 14, 2);
         this.layout.Controls.Add(this.row0col07Panel, 16, 2);
         this.layout.Controls.Add(this.row0col08Panel, 18, 2);
         this.layout.Controls.Add(this.row0col09Panel, 20, 2);
         this.layout.Controls.Add(this.row0col10Panel, 22, 2);
         this.layout.Controls.Add(this.row0col11Panel, 24, 2);
         this.layout.Controls.Add(this.row0col12Panel, 26, 2);
         this.layout.Controls.Add(this.row0col13Panel, 28, 2);
         this.layout.Controls.Add(this.row0col14Panel, 30, 2);
         this.layout.Controls.Add(this.row0col15Panel, 32, 2);
         this.layout.Controls.Add(this.row0col16Panel, 34, 2);
         this.layout.Controls.Add(this.row0col17Panel, 36, 2);
         this.layout.Controls.Add(this.row0col18Panel, 38, 2);
         this.layout.Controls.Add(this.row0col19Panel, 40, 2);
         this.layout.Controls.Add(this.row0col20Panel, 42, 2);
         this.layout.Controls.Add(this.row0col21Panel, 44, 2);
         this.layout.Controls.Add(this.row0col22Panel, 46, 2);
         this.layout.Controls.Add(this.row0col23Panel, 48, 2);
         this.layout.Controls.Add(this.row1col00Panel, 2, 3);
         this.layout.Controls.Add(this.row1col01Panel, 4, 3);
         this.layout.Controls.Add(this.row1col02Panel, 6, 3);
         this.layout.Controls.Add(this.row1col03Panel, 8, 3);
         this.layout.Controls.Add(this.row1col04Panel, 10, 3);
         this.layout.Controls.Add(this.row1col05Panel, 12, 3);
         this.layout.Controls.Add(this.row1col06Panel, 14, 3);
         this.layout.Controls.Add(this.row1col07Panel, 16, 3);
         this.layout.Controls.Add(this.row1col08Panel, 18, 3);
         this.layout.Controls.Add(this.row1col09Panel, 20, 3);
         this.layout.Controls.Add(this.row1col10Panel, 22, 3);
         this.layout.Controls.Add(this.row1col11Panel, 24, 3);
         this.layout.Controls.Add(this.row1col12Panel, 26, 3);
         this.layout.Controls.Add(this.row1col13Panel, 28, 3);
         this.layout.Controls.Add(this.row1col14Panel, 30, 3);
         this.layout.Controls.Add(this.row1col15Panel, 32, 3);
         this.layout.Controls.Add(this.row1col16Panel, 34, 3);
         this.layout.Controls.Add(this.row1col17Panel, 36, 3);
         this.layout.Controls.Add(this.row1col18Panel, 38, 3);
         this.layout.Controls.Add(this.row1col19Panel, 40, 3);
         this.layout.Controls.Add(this.row1col20Panel, 42, 3);
         this.layout.Controls.Add(this.row1col21Panel, 44, 3);
         this.layout.Controls.Add(this.row1col22Panel, 46, 3);
         this.layout.Controls.Add(this.row1col23Panel, 48, 3);
         this.layout.Controls.Add(this.row2col00Panel, 2, 4);
         this.layout.Controls.Add(this.row2col01Panel, 4, 4);
         this.layout.Controls.Add(this.row2col02Panel, 6, 4);
         this.layout.Controls.Add(this.row2col03Panel, 8, 4);
         this.layout.Controls.Add(this.row2col04Panel, 10, 4);
         this.layout.Controls.Add(this.row2col05Panel, 12, 4);
         this.layout.Controls.Add(this.row2col06Panel, 14, 4);
         this.layout.Controls.Add(this.row2col07Panel, 16, 4);
         this.layout.Controls.Add(this.row2col08Panel, 18, 4);
         this.layout.Controls.Add(this.row2col09Panel, 20, 4);
         this.layout.Controls.Add(this.row2col10Panel, 22, 4);
         this.layout.Controls.Add(this.row2col11Panel, 24, 4);
         this.layout.Controls.Add(this.row2col12Panel, 26, 4);
         this.layout.Controls.Add(this.row2col13Panel, 28, 4);
         this.layout.Controls.Add(this.row2col14Panel, 30, 4);
         this.layout.Controls.Add(this.row2col15Panel, 32, 4);
         this.layout.Controls.Add(this.row2col16Panel, 34, 4);
         this.layout.Controls.Add(this.row2col17Panel, 36, 4);
         this.layout.Controls.Add(this.row2col18Panel, 38, 4);
         this.layout.Controls.Add(this.row2col19Panel, 40, 4);
         this.layout.Controls.Add(this.row2col20Panel, 42, 4);
         this.layout.Controls.Add(this.row2col21Panel, 44, 4);
         this.layout.Controls.Add(this.row2col22Panel, 46, 4);
         this.layout.Controls.Add(this.row2col23Panel, 48, 4);
         this.layout.Controls.Add(this.row3col00Panel, 2, 5);
         this.layout.Controls.Add(this.row3col01Panel, 4, 5);
         this.layout.Controls.Add(this.row3col02Panel, 6, 5);
         this.layout.Controls.Add(this.row3col03Panel, 8, 5);
         this.layout.Controls.Add(this.row3col04Panel, 10, 5);
         this.layout.Controls.Add(this.row3col05Panel, 12, 5);
         this.layout.Controls.Add(this.row3col06Panel, 14, 5);
         this.layout.Controls.Add(this.row3col07Panel, 16, 5);
         this.layout.Controls.Add(this.row3col08Panel, 18, 5);
         this.layout.Controls.Add(this.row3col09Panel, 20, 5);
         this.layout.Controls.Add(this.row3col10Panel, 22, 5);
         this.layout.Controls.Add(this.row3col11Panel, 24, 5);
         this.layout.Controls.Add(this.row3col12Panel, 26, 5);
         this.layout.Controls.Add(this.row3col13Panel, 28, 5);
         this.layout.Controls.Add(this.row3col14Panel, 30, 5);
         this.layout.Controls.Add(this.row3col15Panel, 32, 5);
         this.layout.Controls.Add(this.row3col16Panel, 34, 5);
         this.layout.Controls.Add(this.row3col17Panel, 36, 5);
         this.layout.Controls.Add(this.row3col18Panel, 38, 5);
         this.layout.Controls.Add(this.row3col19Panel, 40, 5);
         this.layout.Controls.Add(this.row3col20Panel, 42, 5);
         this.layout.Controls.Add(this.row3col21Panel, 44, 5);
         this.layout.Controls.Add(this.row3col22Panel, 46, 5);
         this.layout.Controls.Add(this.row3col23Panel, 48, 5);
         this.layout.Controls.Add(this.row4col00Panel, 2, 6);
         this.layout.Controls.Add(this.row4col01Panel, 4, 6);
         this.layout.Controls.Add(this.row4col02Panel, 6, 6);
         this.layout.Controls.Add(this.row4col03Panel, 8, 6);
         this.layout.Controls.Add(this.row4col04Panel, 10, 6);
         this.layout.Controls.Add(this.row4col05Panel, 12, 6);
         this.layout.Controls.Add(this.row4col06Panel, 14, 6);
         this.layout.Controls.Add(this.row4col07Panel, 16, 6);
         this.layout.Controls.Add(this.row4col08Panel, 18, 6);
         this.layout.Controls.Add(this.row4col09Panel, 20, 6);
         this.layout.Controls.Add(this.row4col10Panel, 22, 6);
         this.layout.Controls.Add(this.row4col11Panel, 24, 6);
         this.layout.Controls.Add(this.row4col12Panel, 26, 6);
         this.layout.Controls.Add(this.row4col13Panel, 28, 6);
         this.layout.Controls.Add(this.row4col14Panel, 30, 6);
         this.layout.Controls.Add(this.row4col15Panel, 32, 6);
         this.layout.Controls.Add(this.row4col16Panel, 34, 6);
         this.layout.Controls.Add(this.row4col17Panel, 36, 6);
         this.layout.Controls.Add(this.row4col18Panel, 38, 6);
         this.layout.Controls.Add(this.row4col19Panel, 40, 6);
         this.layout.Controls.Add(this.row4col20Panel, 42, 6);
         this.layout.Controls.Add(this.row4col21Panel, 44, 6);
         this.layout.Controls.Add(this.row4col22Panel, 46, 6);
         this.layout.Controls.Add(this.row4col23Panel, 48, 6);
         this.layout.Controls.Add(this.row5col00Panel, 2, 7);
         this.layout.Controls.Add(this.row5col01Panel, 4, 7);
         this.layout.Controls.Add(this.row5col02Panel, 6, 7);
         this.layout.Controls.Add(this.row5col03Panel, 8, 7);
         this.layout.Controls.Add(this.row5col04Panel, 10, 7);
         this.layout.Controls.Add(this.row5col05Panel, 12, 7);
         this.layout.Controls.Add(this.row5col06Panel, 14, 7);
         this.layout.Controls.Add(this.row5col07Panel, 16, 7);
         this.layout.Controls.Add(this.row5col08Panel, 18, 7);
         this.layout.Controls.Add(this.row5col09Panel, 20, 7);
         this.layout.Controls.Add(this.row5col10Panel, 22, 7);
         this.layout.Controls.Add(this.row5col11Panel, 24, 7);
         this.layout.Controls.Add(this.row5col12Panel, 26, 7);
         this.layout.Controls.Add(this.row5col13Panel, 28, 7);
         this.layout.Controls.Add(this.row5col14Panel, 30, 7);
         this.layout.Controls.Add(this.row5col15Panel, 32, 7);
         this.layout.Controls.Add(this.row5col16Panel, 34, 7);
         this.layout.Controls.Add(this.row5col17Panel, 36, 7);
         this.layout.Controls.Add(this.row5col18Panel, 38, 7);
         this.layout.Controls.Add(this.row5col19Panel, 40, 7);
         this.layout.Controls.Add(this.row5col20Panel, 42, 7);
         this.layout.Controls.Add(this.row5col21Panel, 44, 7);
         this.layout.Controls.Add(this.row5col22Panel, 46, 7);
         this.layout.Controls.Add(this.row5col23Panel, 48, 7);
         this.layout.Controls.Add(this.row6col00Panel, 2, 8);
         this.layout.Controls.Add(this.row6col01Panel, 4, 8);
         this.layout.Controls.Add(this.row6col02Panel, 6, 8);
         this.layout.Controls.Add(this.row6col03Panel, 8, 8);
         this.layout.Controls.Add(this.row6col04Panel, 10, 8);
         this.layout.Controls.Add(this.row6col05Panel, 12, 8);
         this.layout.Controls.Add(this.row6col06Panel, 14, 8);
         this.layout.Controls.Add(this.row6col07Panel, 16, 8);
         this.layout.Controls.Add(this.row6col08Panel, 18, 8);
         this.layout.Controls.Add(this.row6col09Panel, 20, 8);
         this.layout.Controls.Add(this.row6col10Panel, 22, 8);
         this.layout.Controls.Add(this.row6col11Panel, 24, 8);
         this.layout.Controls.Add(this.row6col12Panel, 26, 8);
         this.layout.Controls.Add(this.row6col13Panel, 28, 8);
         this.layout.Controls.Add(this.row6col14Panel, 30, 8);
         this.layout.Controls.Add(this.row6col15Panel, 32, 8);
         this.layout.Controls.Add(this.row6col16Panel, 34, 8);
         this.layout.Controls.Add(this.row6col17Panel, 36, 8);
         this.layout.Controls.Add(this.row6col18Panel, 38, 8);
         this.layout.Controls.Add(this.row6col19Panel, 40, 8);
         this.layout.Controls.Add(this.row6col20Panel, 42, 8);
         this.layout.Controls.Add(this.row6col21Panel, 44, 8);
         this.layout.Controls.Add(this.row6col22Panel, 46, 8);
         this.layout.Controls.Add(this.row6col23Panel, 48, 8);
         this.layout.Controls.Add(this.allButton, 0, 1);
         this.layout.Controls.Add(this.selectionDescriptionPanel, 0, 10);
         this.layout.Location = new System.Drawing.Point(0, 0);
         this.layout.Margin = new System.Windows.Forms.Padding(0);
         this.layout.Name = "layout";
         this.layout.RowCount = 12;
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 11F));
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
         this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.layout.Size = new System.Drawing.Size(425, 282);
         this.layout.TabIndex = 0;
         // 
         // day7Button
         // 
         this.layout.SetColumnSpan(this.day7Button, 2);
         this.day7Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.day7Button.Location = new System.Drawing.Point(0, 215);
         this.day7Button.Margin = new System.Windows.Forms.Padding(0);
         this.day7Button.Name = "day7Button";
         this.day7Button.Size = new System.Drawing.Size(85, 25);
         this.day7Button.TabIndex = 7;
         this.day7Button.Text = "day 7";
         this.day7Button.UseVisualStyleBackColor = true;
         // 
         // day6Button
         // 
         this.layout.SetColumnSpan(this.day6Button, 2);
         this.day6Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.day6Button.Location = new System.Drawing.Point(0, 190);
         this.day6Button.Margin = new System.Windows.Forms.Padding(0);
         this.day6Button.Name = "day6Button";
         this.day6Button.Size = new System.Drawing.Size(85, 25);
         this.day6Button.TabIndex = 6;
         this.day6Button.Text = "day 6";
         this.day6Button.UseVisualStyleBackColor = true;
         // 
         // day5Button
         // 
         this.layout.SetColumnSpan(this.day5Button, 2);
         this.day5Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.day5Button.Location = new System.Drawing.Point(0, 165);
         this.day5Button.Margin = new System.Windows.Forms.Padding(0);
         this.day5Button.Name = "day5Button";
         this.day5Button.Size = new System.Drawing.Size(85, 25);
         this.day5Button.TabIndex = 5;
         this.day5Button.Text = "day 5";
         this.day5Button.UseVisualStyleBackColor = true;
         // 
         // day4Button
         // 
         this.layout.SetColumnSpan(this.day4Button, 2);
         this.day4Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.day4Button.Location = new System.Drawing.Point(0, 140);
         this.day4Button.Margin = new System.Windows.Forms.Padding(0);
         this.day4Button.Name = "day4Button";
         this.day4Button.Size = new System.Drawing.Size(85, 25);
         this.day4Button.TabIndex = 4;
         this.day4Button.Text = "day 4";
         this.day4Button.UseVisualStyleBackColor = true;
         // 
         // day3Button
         // 
         this.layout.SetColumnSpan(this.day3Button, 2);
         this.day3Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.day3Button.Location = new System.Drawing.Point(0, 115);
         this.day3Button.Margin = new System.Windows.Forms.Padding(0);
         this.day3Button.Name = "day3Button";
         this.day3Button.Size = new System.Drawing.Size(85, 25);
         this.day3Button.TabIndex = 3;
         this.day3Button.Text = "day 3";
         this.day3Button.UseVisualStyleBackColor = true;
         // 
         // day2Button
         // 
         this.layout.SetColumnSpan(this.day2Button, 2);
         this.day2Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.day2Button.Location = new System.Drawing.Point(0, 90);
         this.day2Button.Margin = new System.Windows.Forms.Padding(0);
         this.day2Button.Name = "day2Button";
         this.day2Button.Size = new System.Drawing.Size(85, 25);
         this.day2Button.TabIndex = 2;
         this.day2Button.Text = "day 2";
         this.day2Button.UseVisualStyleBackColor = true;
         // 
         // day1Button
         // 
         this.layout.SetColumnSpan(this.day1Button, 2);
         this.day1Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.day1Button.Location = new System.Drawing.Point(0, 65);
         this.day1Button.Margin = new System.Windows.Forms.Padding(0);
         this.day1Button.Name = "day1Button";
         this.day1Button.Size = new System.Drawing.Size(85, 25);
         this.day1Button.TabIndex = 1;
         this.day1Button.Text = "day 1";
         this.day1Button.UseVisualStyleBackColor = true;
         // 
         // imageList
         // 
         this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
         this.imageList.TransparentColor = System.Drawing.Color.Magenta;
         this.imageList.Images.SetKeyName(0, "moon.bmp");
         this.imageList.Images.SetKeyName(1, "sun.bmp");
         // 
         // h23Label
         // 
         this.layout.SetColumnSpan(this.h23Label, 2);
         this.h23Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h23Label.Location = new System.Drawing.Point(391, 0);
         this.h23Label.Margin = new System.Windows.Forms.Padding(0);
         this.h23Label.Name = "h23Label";
         this.h23Label.Size = new System.Drawing.Size(8, 40);
         this.h23Label.TabIndex = 23;
         this.h23Label.Text = "·";
         this.h23Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h22Label
         // 
         this.layout.SetColumnSpan(this.h22Label, 2);
         this.h22Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h22Label.Location = new System.Drawing.Point(372, 0);
         this.h22Label.Margin = new System.Windows.Forms.Padding(0);
         this.h22Label.Name = "h22Label";
         this.h22Label.Size = new System.Drawing.Size(19, 40);
         this.h22Label.TabIndex = 22;
         this.h22Label.Text = "22";
         this.h22Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h21Label
         // 
         this.layout.SetColumnSpan(this.h21Label, 2);
         this.h21Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h21Label.Location = new System.Drawing.Point(364, 0);
         this.h21Label.Margin = new System.Windows.Forms.Padding(0);
         this.h21Label.Name = "h21Label";
         this.h21Label.Size = new System.Drawing.Size(8, 40);
         this.h21Label.TabIndex = 21;
         this.h21Label.Text = "·";
         this.h21Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h20Label
         // 
         this.layout.SetColumnSpan(this.h20Label, 2);
         this.h20Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h20Label.Location = new System.Drawing.Point(345, 0);
         this.h20Label.Margin = new System.Windows.Forms.Padding(0);
         this.h20Label.Name = "h20Label";
         this.h20Label.Size = new System.Drawing.Size(19, 40);
         this.h20Label.TabIndex = 20;
         this.h20Label.Text = "20";
         this.h20Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h19Label
         // 
         this.layout.SetColumnSpan(this.h19Label, 2);
         this.h19Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h19Label.Location = new System.Drawing.Point(337, 0);
         this.h19Label.Margin = new System.Windows.Forms.Padding(0);
         this.h19Label.Name = "h19Label";
         this.h19Label.Size = new System.Drawing.Size(8, 40);
         this.h19Label.TabIndex = 19;
         this.h19Label.Text = "·";
         this.h19Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h18Label
         // 
         this.layout.SetColumnSpan(this.h18Label, 2);
         this.h18Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h18Label.Location = new System.Drawing.Point(318, 0);
         this.h18Label.Margin = new System.Windows.Forms.Padding(0);
         this.h18Label.Name = "h18Label";
         this.h18Label.Size = new System.Drawing.Size(19, 40);
         this.h18Label.TabIndex = 18;
         this.h18Label.Text = "18";
         this.h18Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h17Label
         // 
         this.layout.SetColumnSpan(this.h17Label, 2);
         this.h17Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h17Label.Location = new System.Drawing.Point(310, 0);
         this.h17Label.Margin = new System.Windows.Forms.Padding(0);
         this.h17Label.Name = "h17Label";
         this.h17Label.Size = new System.Drawing.Size(8, 40);
         this.h17Label.TabIndex = 17;
         this.h17Label.Text = "·";
         this.h17Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h16Label
         // 
         this.layout.SetColumnSpan(this.h16Label, 2);
         this.h16Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h16Label.Location = new System.Drawing.Point(291, 0);
         this.h16Label.Margin = new System.Windows.Forms.Padding(0);
         this.h16Label.Name = "h16Label";
         this.h16Label.Size = new System.Drawing.Size(19, 40);
         this.h16Label.TabIndex = 16;
         this.h16Label.Text = "16";
         this.h16Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h15Label
         // 
         this.layout.SetColumnSpan(this.h15Label, 2);
         this.h15Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h15Label.Location = new System.Drawing.Point(283, 0);
         this.h15Label.Margin = new System.Windows.Forms.Padding(0);
         this.h15Label.Name = "h15Label";
         this.h15Label.Size = new System.Drawing.Size(8, 40);
         this.h15Label.TabIndex = 15;
         this.h15Label.Text = "·";
         this.h15Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h14Label
         // 
         this.layout.SetColumnSpan(this.h14Label, 2);
         this.h14Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h14Label.Location = new System.Drawing.Point(264, 0);
         this.h14Label.Margin = new System.Windows.Forms.Padding(0);
         this.h14Label.Name = "h14Label";
         this.h14Label.Size = new System.Drawing.Size(19, 40);
         this.h14Label.TabIndex = 14;
         this.h14Label.Text = "14";
         this.h14Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h13Label
         // 
         this.layout.SetColumnSpan(this.h13Label, 2);
         this.h13Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h13Label.Location = new System.Drawing.Point(256, 0);
         this.h13Label.Margin = new System.Windows.Forms.Padding(0);
         this.h13Label.Name = "h13Label";
         this.h13Label.Size = new System.Drawing.Size(8, 40);
         this.h13Label.TabIndex = 13;
         this.h13Label.Text = "·";
         this.h13Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h11Label
         // 
         this.layout.SetColumnSpan(this.h11Label, 2);
         this.h11Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h11Label.Location = new System.Drawing.Point(229, 0);
         this.h11Label.Margin = new System.Windows.Forms.Padding(0);
         this.h11Label.Name = "h11Label";
         this.h11Label.Size = new System.Drawing.Size(8, 40);
         this.h11Label.TabIndex = 11;
         this.h11Label.Text = "·";
         this.h11Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h10Label
         // 
         this.layout.SetColumnSpan(this.h10Label, 2);
         this.h10Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h10Label.Location = new System.Drawing.Point(210, 0);
         this.h10Label.Margin = new System.Windows.Forms.Padding(0);
         this.h10Label.Name = "h10Label";
         this.h10Label.Size = new System.Drawing.Size(19, 40);
         this.h10Label.TabIndex = 10;
         this.h10Label.Text = "10";
         this.h10Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h09Label
         // 
         this.layout.SetColumnSpan(this.h09Label, 2);
         this.h09Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h09Label.Location = new System.Drawing.Point(202, 0);
         this.h09Label.Margin = new System.Windows.Forms.Padding(0);
         this.h09Label.Name = "h09Label";
         this.h09Label.Size = new System.Drawing.Size(8, 40);
         this.h09Label.TabIndex = 9;
         this.h09Label.Text = "·";
         this.h09Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h08Label
         // 
         this.layout.SetColumnSpan(this.h08Label, 2);
         this.h08Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h08Label.Location = new System.Drawing.Point(183, 0);
         this.h08Label.Margin = new System.Windows.Forms.Padding(0);
         this.h08Label.Name = "h08Label";
         this.h08Label.Size = new System.Drawing.Size(19, 40);
         this.h08Label.TabIndex = 8;
         this.h08Label.Text = "8";
         this.h08Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h07Label
         // 
         this.layout.SetColumnSpan(this.h07Label, 2);
         this.h07Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h07Label.Location = new System.Drawing.Point(175, 0);
         this.h07Label.Margin = new System.Windows.Forms.Padding(0);
         this.h07Label.Name = "h07Label";
         this.h07Label.Size = new System.Drawing.Size(8, 40);
         this.h07Label.TabIndex = 7;
         this.h07Label.Text = "·";
         this.h07Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h06Label
         // 
         this.layout.SetColumnSpan(this.h06Label, 2);
         this.h06Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h06Label.Location = new System.Drawing.Point(156, 0);
         this.h06Label.Margin = new System.Windows.Forms.Padding(0);
         this.h06Label.Name = "h06Label";
         this.h06Label.Size = new System.Drawing.Size(19, 40);
         this.h06Label.TabIndex = 6;
         this.h06Label.Text = "6";
         this.h06Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h05Label
         // 
         this.layout.SetColumnSpan(this.h05Label, 2);
         this.h05Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h05Label.Location = new System.Drawing.Point(148, 0);
         this.h05Label.Margin = new System.Windows.Forms.Padding(0);
         this.h05Label.Name = "h05Label";
         this.h05Label.Size = new System.Drawing.Size(8, 40);
         this.h05Label.TabIndex = 5;
         this.h05Label.Text = "·";
         this.h05Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h04Label
         // 
         this.layout.SetColumnSpan(this.h04Label, 2);
         this.h04Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h04Label.Location = new System.Drawing.Point(129, 0);
         this.h04Label.Margin = new System.Windows.Forms.Padding(0);
         this.h04Label.Name = "h04Label";
         this.h04Label.Size = new System.Drawing.Size(19, 40);
         this.h04Label.TabIndex = 4;
         this.h04Label.Text = "4";
         this.h04Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h03Label
         // 
         this.layout.SetColumnSpan(this.h03Label, 2);
         this.h03Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h03Label.Location = new System.Drawing.Point(121, 0);
         this.h03Label.Margin = new System.Windows.Forms.Padding(0);
         this.h03Label.Name = "h03Label";
         this.h03Label.Size = new System.Drawing.Size(8, 40);
         this.h03Label.TabIndex = 3;
         this.h03Label.Text = "·";
         this.h03Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h02Label
         // 
         this.layout.SetColumnSpan(this.h02Label, 2);
         this.h02Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h02Label.Location = new System.Drawing.Point(102, 0);
         this.h02Label.Margin = new System.Windows.Forms.Padding(0);
         this.h02Label.Name = "h02Label";
         this.h02Label.Size = new System.Drawing.Size(19, 40);
         this.h02Label.TabIndex = 2;
         this.h02Label.Text = "2";
         this.h02Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h01Label
         // 
         this.layout.SetColumnSpan(this.h01Label, 2);
         this.h01Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h01Label.Location = new System.Drawing.Point(94, 0);
         this.h01Label.Margin = new System.Windows.Forms.Padding(0);
         this.h01Label.Name = "h01Label";
         this.h01Label.Size = new System.Drawing.Size(8, 40);
         this.h01Label.TabIndex = 1;
         this.h01Label.Text = "·";
         this.h01Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h24Button
         // 
         this.layout.SetColumnSpan(this.h24Button, 2);
         this.h24Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h24Button.Location = new System.Drawing.Point(395, 40);
         this.h24Button.Margin = new System.Windows.Forms.Padding(0);
         this.h24Button.Name = "h24Button";
         this.h24Button.Size = new System.Drawing.Size(14, 25);
         this.h24Button.TabIndex = 169;
         this.h24Button.UseVisualStyleBackColor = true;
         // 
         // h23Button
         // 
         this.layout.SetColumnSpan(this.h23Button, 2);
         this.h23Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h23Button.Location = new System.Drawing.Point(382, 40);
         this.h23Button.Margin = new System.Windows.Forms.Padding(0);
         this.h23Button.Name = "h23Button";
         this.h23Button.Size = new System.Drawing.Size(13, 25);
         this.h23Button.TabIndex = 168;
         this.h23Button.UseVisualStyleBackColor = true;
         // 
         // h22Button
         // 
         this.layout.SetColumnSpan(this.h22Button, 2);
         this.h22Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h22Button.Location = new System.Drawing.Point(368, 40);
         this.h22Button.Margin = new System.Windows.Forms.Padding(0);
         this.h22Button.Name = "h22Button";
         this.h22Button.Size = new System.Drawing.Size(14, 25);
         this.h22Button.TabIndex = 167;
         this.h22Button.UseVisualStyleBackColor = true;
         // 
         // h21Button
         // 
         this.layout.SetColumnSpan(this.h21Button, 2);
         this.h21Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h21Button.Location = new System.Drawing.Point(355, 40);
         this.h21Button.Margin = new System.Windows.Forms.Padding(0);
         this.h21Button.Name = "h21Button";
         this.h21Button.Size = new System.Drawing.Size(13, 25);
         this.h21Button.TabIndex = 166;
         this.h21Button.UseVisualStyleBackColor = true;
         // 
         // h20Button
         // 
         this.layout.SetColumnSpan(this.h20Button, 2);
         this.h20Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h20Button.Location = new System.Drawing.Point(341, 40);
         this.h20Button.Margin = new System.Windows.Forms.Padding(0);
         this.h20Button.Name = "h20Button";
         this.h20Button.Size = new System.Drawing.Size(14, 25);
         this.h20Button.TabIndex = 165;
         this.h20Button.UseVisualStyleBackColor = true;
         // 
         // h19Button
         // 
         this.layout.SetColumnSpan(this.h19Button, 2);
         this.h19Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h19Button.Location = new System.Drawing.Point(328, 40);
         this.h19Button.Margin = new System.Windows.Forms.Padding(0);
         this.h19Button.Name = "h19Button";
         this.h19Button.Size = new System.Drawing.Size(13, 25);
         this.h19Button.TabIndex = 164;
         this.h19Button.UseVisualStyleBackColor = true;
         // 
         // h18Button
         // 
         this.layout.SetColumnSpan(this.h18Button, 2);
         this.h18Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h18Button.Location = new System.Drawing.Point(314, 40);
         this.h18Button.Margin = new System.Windows.Forms.Padding(0);
         this.h18Button.Name = "h18Button";
         this.h18Button.Size = new System.Drawing.Size(14, 25);
         this.h18Button.TabIndex = 163;
         this.h18Button.UseVisualStyleBackColor = true;
         // 
         // h17Button
         // 
         this.layout.SetColumnSpan(this.h17Button, 2);
         this.h17Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h17Button.Location = new System.Drawing.Point(301, 40);
         this.h17Button.Margin = new System.Windows.Forms.Padding(0);
         this.h17Button.Name = "h17Button";
         this.h17Button.Size = new System.Drawing.Size(13, 25);
         this.h17Button.TabIndex = 162;
         this.h17Button.UseVisualStyleBackColor = true;
         // 
         // h16Button
         // 
         this.layout.SetColumnSpan(this.h16Button, 2);
         this.h16Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h16Button.Location = new System.Drawing.Point(287, 40);
         this.h16Button.Margin = new System.Windows.Forms.Padding(0);
         this.h16Button.Name = "h16Button";
         this.h16Button.Size = new System.Drawing.Size(14, 25);
         this.h16Button.TabIndex = 161;
         this.h16Button.UseVisualStyleBackColor = true;
         // 
         // h15Button
         // 
         this.layout.SetColumnSpan(this.h15Button, 2);
         this.h15Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h15Button.Location = new System.Drawing.Point(274, 40);
         this.h15Button.Margin = new System.Windows.Forms.Padding(0);
         this.h15Button.Name = "h15Button";
         this.h15Button.Size = new System.Drawing.Size(13, 25);
         this.h15Button.TabIndex = 160;
         this.h15Button.UseVisualStyleBackColor = true;
         // 
         // h14Button
         // 
         this.layout.SetColumnSpan(this.h14Button, 2);
         this.h14Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h14Button.Location = new System.Drawing.Point(260, 40);
         this.h14Button.Margin = new System.Windows.Forms.Padding(0);
         this.h14Button.Name = "h14Button";
         this.h14Button.Size = new System.Drawing.Size(14, 25);
         this.h14Button.TabIndex = 159;
         this.h14Button.UseVisualStyleBackColor = true;
         // 
         // h13Button
         // 
         this.layout.SetColumnSpan(this.h13Button, 2);
         this.h13Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h13Button.Location = new System.Drawing.Point(247, 40);
         this.h13Button.Margin = new System.Windows.Forms.Padding(0);
         this.h13Button.Name = "h13Button";
         this.h13Button.Size = new System.Drawing.Size(13, 25);
         this.h13Button.TabIndex = 158;
         this.h13Button.UseVisualStyleBackColor = true;
         // 
         // h12Button
         // 
         this.layout.SetColumnSpan(this.h12Button, 2);
         this.h12Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h12Button.Location = new System.Drawing.Point(233, 40);
         this.h12Button.Margin = new System.Windows.Forms.Padding(0);
         this.h12Button.Name = "h12Button";
         this.h12Button.Size = new System.Drawing.Size(14, 25);
         this.h12Button.TabIndex = 157;
         this.h12Button.UseVisualStyleBackColor = true;
         // 
         // h11Button
         // 
         this.layout.SetColumnSpan(this.h11Button, 2);
         this.h11Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h11Button.Location = new System.Drawing.Point(220, 40);
         this.h11Button.Margin = new System.Windows.Forms.Padding(0);
         this.h11Button.Name = "h11Button";
         this.h11Button.Size = new System.Drawing.Size(13, 25);
         this.h11Button.TabIndex = 156;
         this.h11Button.UseVisualStyleBackColor = true;
         // 
         // h10Button
         // 
         this.layout.SetColumnSpan(this.h10Button, 2);
         this.h10Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h10Button.Location = new System.Drawing.Point(206, 40);
         this.h10Button.Margin = new System.Windows.Forms.Padding(0);
         this.h10Button.Name = "h10Button";
         this.h10Button.Size = new System.Drawing.Size(14, 25);
         this.h10Button.TabIndex = 155;
         this.h10Button.UseVisualStyleBackColor = true;
         // 
         // h09Button
         // 
         this.layout.SetColumnSpan(this.h09Button, 2);
         this.h09Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h09Button.Location = new System.Drawing.Point(193, 40);
         this.h09Button.Margin = new System.Windows.Forms.Padding(0);
         this.h09Button.Name = "h09Button";
         this.h09Button.Size = new System.Drawing.Size(13, 25);
         this.h09Button.TabIndex = 154;
         this.h09Button.UseVisualStyleBackColor = true;
         // 
         // h08Button
         // 
         this.layout.SetColumnSpan(this.h08Button, 2);
         this.h08Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h08Button.Location = new System.Drawing.Point(179, 40);
         this.h08Button.Margin = new System.Windows.Forms.Padding(0);
         this.h08Button.Name = "h08Button";
         this.h08Button.Size = new System.Drawing.Size(14, 25);
         this.h08Button.TabIndex = 153;
         this.h08Button.UseVisualStyleBackColor = true;
         // 
         // h07Button
         // 
         this.layout.SetColumnSpan(this.h07Button, 2);
         this.h07Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h07Button.Location = new System.Drawing.Point(166, 40);
         this.h07Button.Margin = new System.Windows.Forms.Padding(0);
         this.h07Button.Name = "h07Button";
         this.h07Button.Size = new System.Drawing.Size(13, 25);
         this.h07Button.TabIndex = 152;
         this.h07Button.UseVisualStyleBackColor = true;
         // 
         // h06Button
         // 
         this.layout.SetColumnSpan(this.h06Button, 2);
         this.h06Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h06Button.Location = new System.Drawing.Point(152, 40);
         this.h06Button.Margin = new System.Windows.Forms.Padding(0);
         this.h06Button.Name = "h06Button";
         this.h06Button.Size = new System.Drawing.Size(14, 25);
         this.h06Button.TabIndex = 151;
         this.h06Button.UseVisualStyleBackColor = true;
         // 
         // h05Button
         // 
         this.layout.SetColumnSpan(this.h05Button, 2);
         this.h05Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h05Button.Location = new System.Drawing.Point(139, 40);
         this.h05Button.Margin = new System.Windows.Forms.Padding(0);
         this.h05Button.Name = "h05Button";
         this.h05Button.Size = new System.Drawing.Size(13, 25);
         this.h05Button.TabIndex = 150;
         this.h05Button.UseVisualStyleBackColor = true;
         // 
         // h04Button
         // 
         this.layout.SetColumnSpan(this.h04Button, 2);
         this.h04Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h04Button.Location = new System.Drawing.Point(125, 40);
         this.h04Button.Margin = new System.Windows.Forms.Padding(0);
         this.h04Button.Name = "h04Button";
         this.h04Button.Size = new System.Drawing.Size(14, 25);
         this.h04Button.TabIndex = 149;
         this.h04Button.UseVisualStyleBackColor = true;
         // 
         // h03Button
         // 
         this.layout.SetColumnSpan(this.h03Button, 2);
         this.h03Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h03Button.Location = new System.Drawing.Point(112, 40);
         this.h03Button.Margin = new System.Windows.Forms.Padding(0);
         this.h03Button.Name = "h03Button";
         this.h03Button.Size = new System.Drawing.Size(13, 25);
         this.h03Button.TabIndex = 148;
         this.h03Button.UseVisualStyleBackColor = true;
         // 
         // h02Button
         // 
         this.layout.SetColumnSpan(this.h02Button, 2);
         this.h02Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h02Button.Location = new System.Drawing.Point(98, 40);
         this.h02Button.Margin = new System.Windows.Forms.Padding(0);
         this.h02Button.Name = "h02Button";
         this.h02Button.Size = new System.Drawing.Size(14, 25);
         this.h02Button.TabIndex = 147;
         this.toolTip.SetToolTip(this.h02Button, "222");
         this.h02Button.UseVisualStyleBackColor = true;
         // 
         // h01Button
         // 
         this.layout.SetColumnSpan(this.h01Button, 2);
         this.h01Button.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h01Button.Location = new System.Drawing.Point(85, 40);
         this.h01Button.Margin = new System.Windows.Forms.Padding(0);
         this.h01Button.Name = "h01Button";
         this.h01Button.Size = new System.Drawing.Size(13, 25);
         this.h01Button.TabIndex = 146;
         this.toolTip.SetToolTip(this.h01Button, "111");
         this.h01Button.UseVisualStyleBackColor = true;
         // 
         // row0col00Panel
         // 
         this.row0col00Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col00Panel, 2);
         this.row0col00Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col00Panel.Location = new System.Drawing.Point(85, 65);
         this.row0col00Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col00Panel.Name = "row0col00Panel";
         this.row0col00Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col00Panel.TabIndex = 41;
         // 
         // row0col01Panel
         // 
         this.row0col01Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col01Panel, 2);
         this.row0col01Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col01Panel.Location = new System.Drawing.Point(98, 65);
         this.row0col01Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col01Panel.Name = "row0col01Panel";
         this.row0col01Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col01Panel.TabIndex = 42;
         // 
         // row0col02Panel
         // 
         this.row0col02Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col02Panel, 2);
         this.row0col02Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col02Panel.Location = new System.Drawing.Point(112, 65);
         this.row0col02Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col02Panel.Name = "row0col02Panel";
         this.row0col02Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col02Panel.TabIndex = 43;
         // 
         // row0col03Panel
         // 
         this.row0col03Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col03Panel, 2);
         this.row0col03Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col03Panel.Location = new System.Drawing.Point(125, 65);
         this.row0col03Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col03Panel.Name = "row0col03Panel";
         this.row0col03Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col03Panel.TabIndex = 3;
         // 
         // row0col04Panel
         // 
         this.row0col04Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col04Panel, 2);
         this.row0col04Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col04Panel.Location = new System.Drawing.Point(139, 65);
         this.row0col04Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col04Panel.Name = "row0col04Panel";
         this.row0col04Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col04Panel.TabIndex = 31;
         // 
         // row0col05Panel
         // 
         this.row0col05Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col05Panel, 2);
         this.row0col05Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col05Panel.Location = new System.Drawing.Point(152, 65);
         this.row0col05Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col05Panel.Name = "row0col05Panel";
         this.row0col05Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col05Panel.TabIndex = 40;
         // 
         // row0col06Panel
         // 
         this.row0col06Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col06Panel, 2);
         this.row0col06Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col06Panel.Location = new System.Drawing.Point(166, 65);
         this.row0col06Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col06Panel.Name = "row0col06Panel";
         this.row0col06Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col06Panel.TabIndex = 7;
         // 
         // row0col07Panel
         // 
         this.row0col07Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col07Panel, 2);
         this.row0col07Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col07Panel.Location = new System.Drawing.Point(179, 65);
         this.row0col07Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col07Panel.Name = "row0col07Panel";
         this.row0col07Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col07Panel.TabIndex = 18;
         // 
         // row0col08Panel
         // 
         this.row0col08Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col08Panel, 2);
         this.row0col08Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col08Panel.Location = new System.Drawing.Point(193, 65);
         this.row0col08Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col08Panel.Name = "row0col08Panel";
         this.row0col08Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col08Panel.TabIndex = 19;
         // 
         // row0col09Panel
         // 
         this.row0col09Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col09Panel, 2);
         this.row0col09Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col09Panel.Location = new System.Drawing.Point(206, 65);
         this.row0col09Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col09Panel.Name = "row0col09Panel";
         this.row0col09Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col09Panel.TabIndex = 20;
         // 
         // row0col10Panel
         // 
         this.row0col10Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col10Panel, 2);
         this.row0col10Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col10Panel.Location = new System.Drawing.Point(220, 65);
         this.row0col10Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col10Panel.Name = "row0col10Panel";
         this.row0col10Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col10Panel.TabIndex = 25;
         // 
         // row0col11Panel
         // 
         this.row0col11Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col11Panel, 2);
         this.row0col11Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col11Panel.Location = new System.Drawing.Point(233, 65);
         this.row0col11Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col11Panel.Name = "row0col11Panel";
         this.row0col11Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col11Panel.TabIndex = 26;
         // 
         // row0col12Panel
         // 
         this.row0col12Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col12Panel, 2);
         this.row0col12Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col12Panel.Location = new System.Drawing.Point(247, 65);
         this.row0col12Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col12Panel.Name = "row0col12Panel";
         this.row0col12Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col12Panel.TabIndex = 27;
         // 
         // row0col13Panel
         // 
         this.row0col13Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col13Panel, 2);
         this.row0col13Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col13Panel.Location = new System.Drawing.Point(260, 65);
         this.row0col13Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col13Panel.Name = "row0col13Panel";
         this.row0col13Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col13Panel.TabIndex = 28;
         // 
         // row0col14Panel
         // 
         this.row0col14Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col14Panel, 2);
         this.row0col14Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col14Panel.Location = new System.Drawing.Point(274, 65);
         this.row0col14Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col14Panel.Name = "row0col14Panel";
         this.row0col14Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col14Panel.TabIndex = 36;
         // 
         // row0col15Panel
         // 
         this.row0col15Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col15Panel, 2);
         this.row0col15Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col15Panel.Location = new System.Drawing.Point(287, 65);
         this.row0col15Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col15Panel.Name = "row0col15Panel";
         this.row0col15Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col15Panel.TabIndex = 36;
         // 
         // row0col16Panel
         // 
         this.row0col16Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col16Panel, 2);
         this.row0col16Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col16Panel.Location = new System.Drawing.Point(301, 65);
         this.row0col16Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col16Panel.Name = "row0col16Panel";
         this.row0col16Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col16Panel.TabIndex = 36;
         // 
         // row0col17Panel
         // 
         this.row0col17Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col17Panel, 2);
         this.row0col17Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col17Panel.Location = new System.Drawing.Point(314, 65);
         this.row0col17Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col17Panel.Name = "row0col17Panel";
         this.row0col17Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col17Panel.TabIndex = 36;
         // 
         // row0col18Panel
         // 
         this.row0col18Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col18Panel, 2);
         this.row0col18Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col18Panel.Location = new System.Drawing.Point(328, 65);
         this.row0col18Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col18Panel.Name = "row0col18Panel";
         this.row0col18Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col18Panel.TabIndex = 36;
         // 
         // row0col19Panel
         // 
         this.row0col19Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col19Panel, 2);
         this.row0col19Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col19Panel.Location = new System.Drawing.Point(341, 65);
         this.row0col19Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col19Panel.Name = "row0col19Panel";
         this.row0col19Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col19Panel.TabIndex = 36;
         // 
         // row0col20Panel
         // 
         this.row0col20Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col20Panel, 2);
         this.row0col20Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col20Panel.Location = new System.Drawing.Point(355, 65);
         this.row0col20Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col20Panel.Name = "row0col20Panel";
         this.row0col20Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col20Panel.TabIndex = 40;
         // 
         // row0col21Panel
         // 
         this.row0col21Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col21Panel, 2);
         this.row0col21Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col21Panel.Location = new System.Drawing.Point(368, 65);
         this.row0col21Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col21Panel.Name = "row0col21Panel";
         this.row0col21Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col21Panel.TabIndex = 41;
         // 
         // row0col22Panel
         // 
         this.row0col22Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col22Panel, 2);
         this.row0col22Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col22Panel.Location = new System.Drawing.Point(382, 65);
         this.row0col22Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col22Panel.Name = "row0col22Panel";
         this.row0col22Panel.Size = new System.Drawing.Size(13, 25);
         this.row0col22Panel.TabIndex = 42;
         // 
         // row0col23Panel
         // 
         this.row0col23Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row0col23Panel, 2);
         this.row0col23Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row0col23Panel.Location = new System.Drawing.Point(395, 65);
         this.row0col23Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row0col23Panel.Name = "row0col23Panel";
         this.row0col23Panel.Size = new System.Drawing.Size(14, 25);
         this.row0col23Panel.TabIndex = 36;
         // 
         // row1col00Panel
         // 
         this.row1col00Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col00Panel, 2);
         this.row1col00Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col00Panel.Location = new System.Drawing.Point(85, 90);
         this.row1col00Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col00Panel.Name = "row1col00Panel";
         this.row1col00Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col00Panel.TabIndex = 44;
         // 
         // row1col01Panel
         // 
         this.row1col01Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col01Panel, 2);
         this.row1col01Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col01Panel.Location = new System.Drawing.Point(98, 90);
         this.row1col01Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col01Panel.Name = "row1col01Panel";
         this.row1col01Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col01Panel.TabIndex = 45;
         // 
         // row1col02Panel
         // 
         this.row1col02Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col02Panel, 2);
         this.row1col02Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col02Panel.Location = new System.Drawing.Point(112, 90);
         this.row1col02Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col02Panel.Name = "row1col02Panel";
         this.row1col02Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col02Panel.TabIndex = 46;
         // 
         // row1col03Panel
         // 
         this.row1col03Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col03Panel, 2);
         this.row1col03Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col03Panel.Location = new System.Drawing.Point(125, 90);
         this.row1col03Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col03Panel.Name = "row1col03Panel";
         this.row1col03Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col03Panel.TabIndex = 47;
         // 
         // row1col04Panel
         // 
         this.row1col04Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col04Panel, 2);
         this.row1col04Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col04Panel.Location = new System.Drawing.Point(139, 90);
         this.row1col04Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col04Panel.Name = "row1col04Panel";
         this.row1col04Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col04Panel.TabIndex = 48;
         // 
         // row1col05Panel
         // 
         this.row1col05Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col05Panel, 2);
         this.row1col05Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col05Panel.Location = new System.Drawing.Point(152, 90);
         this.row1col05Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col05Panel.Name = "row1col05Panel";
         this.row1col05Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col05Panel.TabIndex = 49;
         // 
         // row1col06Panel
         // 
         this.row1col06Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col06Panel, 2);
         this.row1col06Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col06Panel.Location = new System.Drawing.Point(166, 90);
         this.row1col06Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col06Panel.Name = "row1col06Panel";
         this.row1col06Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col06Panel.TabIndex = 50;
         // 
         // row1col07Panel
         // 
         this.row1col07Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col07Panel, 2);
         this.row1col07Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col07Panel.Location = new System.Drawing.Point(179, 90);
         this.row1col07Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col07Panel.Name = "row1col07Panel";
         this.row1col07Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col07Panel.TabIndex = 51;
         // 
         // row1col08Panel
         // 
         this.row1col08Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col08Panel, 2);
         this.row1col08Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col08Panel.Location = new System.Drawing.Point(193, 90);
         this.row1col08Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col08Panel.Name = "row1col08Panel";
         this.row1col08Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col08Panel.TabIndex = 52;
         // 
         // row1col09Panel
         // 
         this.row1col09Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col09Panel, 2);
         this.row1col09Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col09Panel.Location = new System.Drawing.Point(206, 90);
         this.row1col09Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col09Panel.Name = "row1col09Panel";
         this.row1col09Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col09Panel.TabIndex = 53;
         // 
         // row1col10Panel
         // 
         this.row1col10Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col10Panel, 2);
         this.row1col10Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col10Panel.Location = new System.Drawing.Point(220, 90);
         this.row1col10Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col10Panel.Name = "row1col10Panel";
         this.row1col10Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col10Panel.TabIndex = 54;
         // 
         // row1col11Panel
         // 
         this.row1col11Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col11Panel, 2);
         this.row1col11Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col11Panel.Location = new System.Drawing.Point(233, 90);
         this.row1col11Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col11Panel.Name = "row1col11Panel";
         this.row1col11Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col11Panel.TabIndex = 55;
         // 
         // row1col12Panel
         // 
         this.row1col12Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col12Panel, 2);
         this.row1col12Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col12Panel.Location = new System.Drawing.Point(247, 90);
         this.row1col12Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col12Panel.Name = "row1col12Panel";
         this.row1col12Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col12Panel.TabIndex = 56;
         // 
         // row1col13Panel
         // 
         this.row1col13Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col13Panel, 2);
         this.row1col13Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col13Panel.Location = new System.Drawing.Point(260, 90);
         this.row1col13Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col13Panel.Name = "row1col13Panel";
         this.row1col13Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col13Panel.TabIndex = 57;
         // 
         // row1col14Panel
         // 
         this.row1col14Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col14Panel, 2);
         this.row1col14Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col14Panel.Location = new System.Drawing.Point(274, 90);
         this.row1col14Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col14Panel.Name = "row1col14Panel";
         this.row1col14Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col14Panel.TabIndex = 58;
         // 
         // row1col15Panel
         // 
         this.row1col15Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col15Panel, 2);
         this.row1col15Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col15Panel.Location = new System.Drawing.Point(287, 90);
         this.row1col15Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col15Panel.Name = "row1col15Panel";
         this.row1col15Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col15Panel.TabIndex = 59;
         // 
         // row1col16Panel
         // 
         this.row1col16Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col16Panel, 2);
         this.row1col16Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col16Panel.Location = new System.Drawing.Point(301, 90);
         this.row1col16Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col16Panel.Name = "row1col16Panel";
         this.row1col16Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col16Panel.TabIndex = 60;
         // 
         // row1col17Panel
         // 
         this.row1col17Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col17Panel, 2);
         this.row1col17Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col17Panel.Location = new System.Drawing.Point(314, 90);
         this.row1col17Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col17Panel.Name = "row1col17Panel";
         this.row1col17Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col17Panel.TabIndex = 61;
         // 
         // row1col18Panel
         // 
         this.row1col18Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col18Panel, 2);
         this.row1col18Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col18Panel.Location = new System.Drawing.Point(328, 90);
         this.row1col18Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col18Panel.Name = "row1col18Panel";
         this.row1col18Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col18Panel.TabIndex = 62;
         // 
         // row1col19Panel
         // 
         this.row1col19Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col19Panel, 2);
         this.row1col19Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col19Panel.Location = new System.Drawing.Point(341, 90);
         this.row1col19Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col19Panel.Name = "row1col19Panel";
         this.row1col19Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col19Panel.TabIndex = 63;
         // 
         // row1col20Panel
         // 
         this.row1col20Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col20Panel, 2);
         this.row1col20Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col20Panel.Location = new System.Drawing.Point(355, 90);
         this.row1col20Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col20Panel.Name = "row1col20Panel";
         this.row1col20Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col20Panel.TabIndex = 64;
         // 
         // row1col21Panel
         // 
         this.row1col21Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col21Panel, 2);
         this.row1col21Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col21Panel.Location = new System.Drawing.Point(368, 90);
         this.row1col21Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col21Panel.Name = "row1col21Panel";
         this.row1col21Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col21Panel.TabIndex = 65;
         // 
         // row1col22Panel
         // 
         this.row1col22Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col22Panel, 2);
         this.row1col22Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col22Panel.Location = new System.Drawing.Point(382, 90);
         this.row1col22Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col22Panel.Name = "row1col22Panel";
         this.row1col22Panel.Size = new System.Drawing.Size(13, 25);
         this.row1col22Panel.TabIndex = 66;
         // 
         // row1col23Panel
         // 
         this.row1col23Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row1col23Panel, 2);
         this.row1col23Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row1col23Panel.Location = new System.Drawing.Point(395, 90);
         this.row1col23Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row1col23Panel.Name = "row1col23Panel";
         this.row1col23Panel.Size = new System.Drawing.Size(14, 25);
         this.row1col23Panel.TabIndex = 67;
         // 
         // row2col00Panel
         // 
         this.row2col00Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col00Panel, 2);
         this.row2col00Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col00Panel.Location = new System.Drawing.Point(85, 115);
         this.row2col00Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col00Panel.Name = "row2col00Panel";
         this.row2col00Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col00Panel.TabIndex = 68;
         // 
         // row2col01Panel
         // 
         this.row2col01Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col01Panel, 2);
         this.row2col01Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col01Panel.Location = new System.Drawing.Point(98, 115);
         this.row2col01Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col01Panel.Name = "row2col01Panel";
         this.row2col01Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col01Panel.TabIndex = 69;
         // 
         // row2col02Panel
         // 
         this.row2col02Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col02Panel, 2);
         this.row2col02Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col02Panel.Location = new System.Drawing.Point(112, 115);
         this.row2col02Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col02Panel.Name = "row2col02Panel";
         this.row2col02Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col02Panel.TabIndex = 71;
         // 
         // row2col03Panel
         // 
         this.row2col03Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col03Panel, 2);
         this.row2col03Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col03Panel.Location = new System.Drawing.Point(125, 115);
         this.row2col03Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col03Panel.Name = "row2col03Panel";
         this.row2col03Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col03Panel.TabIndex = 72;
         // 
         // row2col04Panel
         // 
         this.row2col04Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col04Panel, 2);
         this.row2col04Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col04Panel.Location = new System.Drawing.Point(139, 115);
         this.row2col04Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col04Panel.Name = "row2col04Panel";
         this.row2col04Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col04Panel.TabIndex = 73;
         // 
         // row2col05Panel
         // 
         this.row2col05Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col05Panel, 2);
         this.row2col05Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col05Panel.Location = new System.Drawing.Point(152, 115);
         this.row2col05Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col05Panel.Name = "row2col05Panel";
         this.row2col05Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col05Panel.TabIndex = 74;
         // 
         // row2col06Panel
         // 
         this.row2col06Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col06Panel, 2);
         this.row2col06Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col06Panel.Location = new System.Drawing.Point(166, 115);
         this.row2col06Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col06Panel.Name = "row2col06Panel";
         this.row2col06Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col06Panel.TabIndex = 75;
         // 
         // row2col07Panel
         // 
         this.row2col07Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col07Panel, 2);
         this.row2col07Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col07Panel.Location = new System.Drawing.Point(179, 115);
         this.row2col07Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col07Panel.Name = "row2col07Panel";
         this.row2col07Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col07Panel.TabIndex = 76;
         // 
         // row2col08Panel
         // 
         this.row2col08Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col08Panel, 2);
         this.row2col08Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col08Panel.Location = new System.Drawing.Point(193, 115);
         this.row2col08Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col08Panel.Name = "row2col08Panel";
         this.row2col08Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col08Panel.TabIndex = 77;
         // 
         // row2col09Panel
         // 
         this.row2col09Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col09Panel, 2);
         this.row2col09Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col09Panel.Location = new System.Drawing.Point(206, 115);
         this.row2col09Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col09Panel.Name = "row2col09Panel";
         this.row2col09Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col09Panel.TabIndex = 78;
         // 
         // row2col10Panel
         // 
         this.row2col10Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col10Panel, 2);
         this.row2col10Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col10Panel.Location = new System.Drawing.Point(220, 115);
         this.row2col10Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col10Panel.Name = "row2col10Panel";
         this.row2col10Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col10Panel.TabIndex = 79;
         // 
         // row2col11Panel
         // 
         this.row2col11Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col11Panel, 2);
         this.row2col11Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col11Panel.Location = new System.Drawing.Point(233, 115);
         this.row2col11Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col11Panel.Name = "row2col11Panel";
         this.row2col11Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col11Panel.TabIndex = 80;
         // 
         // row2col12Panel
         // 
         this.row2col12Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col12Panel, 2);
         this.row2col12Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col12Panel.Location = new System.Drawing.Point(247, 115);
         this.row2col12Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col12Panel.Name = "row2col12Panel";
         this.row2col12Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col12Panel.TabIndex = 81;
         // 
         // row2col13Panel
         // 
         this.row2col13Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col13Panel, 2);
         this.row2col13Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col13Panel.Location = new System.Drawing.Point(260, 115);
         this.row2col13Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col13Panel.Name = "row2col13Panel";
         this.row2col13Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col13Panel.TabIndex = 82;
         // 
         // row2col14Panel
         // 
         this.row2col14Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col14Panel, 2);
         this.row2col14Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col14Panel.Location = new System.Drawing.Point(274, 115);
         this.row2col14Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col14Panel.Name = "row2col14Panel";
         this.row2col14Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col14Panel.TabIndex = 83;
         // 
         // row2col15Panel
         // 
         this.row2col15Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col15Panel, 2);
         this.row2col15Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col15Panel.Location = new System.Drawing.Point(287, 115);
         this.row2col15Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col15Panel.Name = "row2col15Panel";
         this.row2col15Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col15Panel.TabIndex = 84;
         // 
         // row2col16Panel
         // 
         this.row2col16Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col16Panel, 2);
         this.row2col16Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col16Panel.Location = new System.Drawing.Point(301, 115);
         this.row2col16Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col16Panel.Name = "row2col16Panel";
         this.row2col16Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col16Panel.TabIndex = 85;
         // 
         // row2col17Panel
         // 
         this.row2col17Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col17Panel, 2);
         this.row2col17Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col17Panel.Location = new System.Drawing.Point(314, 115);
         this.row2col17Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col17Panel.Name = "row2col17Panel";
         this.row2col17Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col17Panel.TabIndex = 86;
         // 
         // row2col18Panel
         // 
         this.row2col18Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col18Panel, 2);
         this.row2col18Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col18Panel.Location = new System.Drawing.Point(328, 115);
         this.row2col18Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col18Panel.Name = "row2col18Panel";
         this.row2col18Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col18Panel.TabIndex = 87;
         // 
         // row2col19Panel
         // 
         this.row2col19Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col19Panel, 2);
         this.row2col19Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col19Panel.Location = new System.Drawing.Point(341, 115);
         this.row2col19Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col19Panel.Name = "row2col19Panel";
         this.row2col19Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col19Panel.TabIndex = 88;
         // 
         // row2col20Panel
         // 
         this.row2col20Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col20Panel, 2);
         this.row2col20Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col20Panel.Location = new System.Drawing.Point(355, 115);
         this.row2col20Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col20Panel.Name = "row2col20Panel";
         this.row2col20Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col20Panel.TabIndex = 89;
         // 
         // row2col21Panel
         // 
         this.row2col21Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col21Panel, 2);
         this.row2col21Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col21Panel.Location = new System.Drawing.Point(368, 115);
         this.row2col21Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col21Panel.Name = "row2col21Panel";
         this.row2col21Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col21Panel.TabIndex = 90;
         // 
         // row2col22Panel
         // 
         this.row2col22Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col22Panel, 2);
         this.row2col22Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col22Panel.Location = new System.Drawing.Point(382, 115);
         this.row2col22Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col22Panel.Name = "row2col22Panel";
         this.row2col22Panel.Size = new System.Drawing.Size(13, 25);
         this.row2col22Panel.TabIndex = 91;
         // 
         // row2col23Panel
         // 
         this.row2col23Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row2col23Panel, 2);
         this.row2col23Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row2col23Panel.Location = new System.Drawing.Point(395, 115);
         this.row2col23Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row2col23Panel.Name = "row2col23Panel";
         this.row2col23Panel.Size = new System.Drawing.Size(14, 25);
         this.row2col23Panel.TabIndex = 92;
         // 
         // row3col00Panel
         // 
         this.row3col00Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col00Panel, 2);
         this.row3col00Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col00Panel.Location = new System.Drawing.Point(85, 140);
         this.row3col00Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col00Panel.Name = "row3col00Panel";
         this.row3col00Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col00Panel.TabIndex = 93;
         // 
         // row3col01Panel
         // 
         this.row3col01Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col01Panel, 2);
         this.row3col01Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col01Panel.Location = new System.Drawing.Point(98, 140);
         this.row3col01Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col01Panel.Name = "row3col01Panel";
         this.row3col01Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col01Panel.TabIndex = 94;
         // 
         // row3col02Panel
         // 
         this.row3col02Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col02Panel, 2);
         this.row3col02Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col02Panel.Location = new System.Drawing.Point(112, 140);
         this.row3col02Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col02Panel.Name = "row3col02Panel";
         this.row3col02Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col02Panel.TabIndex = 119;
         // 
         // row3col03Panel
         // 
         this.row3col03Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col03Panel, 2);
         this.row3col03Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col03Panel.Location = new System.Drawing.Point(125, 140);
         this.row3col03Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col03Panel.Name = "row3col03Panel";
         this.row3col03Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col03Panel.TabIndex = 96;
         // 
         // row3col04Panel
         // 
         this.row3col04Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col04Panel, 2);
         this.row3col04Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col04Panel.Location = new System.Drawing.Point(139, 140);
         this.row3col04Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col04Panel.Name = "row3col04Panel";
         this.row3col04Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col04Panel.TabIndex = 121;
         // 
         // row3col05Panel
         // 
         this.row3col05Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col05Panel, 2);
         this.row3col05Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col05Panel.Location = new System.Drawing.Point(152, 140);
         this.row3col05Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col05Panel.Name = "row3col05Panel";
         this.row3col05Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col05Panel.TabIndex = 122;
         // 
         // row3col06Panel
         // 
         this.row3col06Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col06Panel, 2);
         this.row3col06Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col06Panel.Location = new System.Drawing.Point(166, 140);
         this.row3col06Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col06Panel.Name = "row3col06Panel";
         this.row3col06Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col06Panel.TabIndex = 99;
         // 
         // row3col07Panel
         // 
         this.row3col07Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col07Panel, 2);
         this.row3col07Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col07Panel.Location = new System.Drawing.Point(179, 140);
         this.row3col07Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col07Panel.Name = "row3col07Panel";
         this.row3col07Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col07Panel.TabIndex = 100;
         // 
         // row3col08Panel
         // 
         this.row3col08Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col08Panel, 2);
         this.row3col08Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col08Panel.Location = new System.Drawing.Point(193, 140);
         this.row3col08Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col08Panel.Name = "row3col08Panel";
         this.row3col08Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col08Panel.TabIndex = 101;
         // 
         // row3col09Panel
         // 
         this.row3col09Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col09Panel, 2);
         this.row3col09Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col09Panel.Location = new System.Drawing.Point(206, 140);
         this.row3col09Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col09Panel.Name = "row3col09Panel";
         this.row3col09Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col09Panel.TabIndex = 102;
         // 
         // row3col10Panel
         // 
         this.row3col10Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col10Panel, 2);
         this.row3col10Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col10Panel.Location = new System.Drawing.Point(220, 140);
         this.row3col10Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col10Panel.Name = "row3col10Panel";
         this.row3col10Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col10Panel.TabIndex = 103;
         // 
         // row3col11Panel
         // 
         this.row3col11Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col11Panel, 2);
         this.row3col11Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col11Panel.Location = new System.Drawing.Point(233, 140);
         this.row3col11Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col11Panel.Name = "row3col11Panel";
         this.row3col11Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col11Panel.TabIndex = 104;
         // 
         // row3col12Panel
         // 
         this.row3col12Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col12Panel, 2);
         this.row3col12Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col12Panel.Location = new System.Drawing.Point(247, 140);
         this.row3col12Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col12Panel.Name = "row3col12Panel";
         this.row3col12Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col12Panel.TabIndex = 105;
         // 
         // row3col13Panel
         // 
         this.row3col13Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col13Panel, 2);
         this.row3col13Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col13Panel.Location = new System.Drawing.Point(260, 140);
         this.row3col13Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col13Panel.Name = "row3col13Panel";
         this.row3col13Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col13Panel.TabIndex = 106;
         // 
         // row3col14Panel
         // 
         this.row3col14Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col14Panel, 2);
         this.row3col14Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col14Panel.Location = new System.Drawing.Point(274, 140);
         this.row3col14Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col14Panel.Name = "row3col14Panel";
         this.row3col14Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col14Panel.TabIndex = 107;
         // 
         // row3col15Panel
         // 
         this.row3col15Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col15Panel, 2);
         this.row3col15Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col15Panel.Location = new System.Drawing.Point(287, 140);
         this.row3col15Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col15Panel.Name = "row3col15Panel";
         this.row3col15Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col15Panel.TabIndex = 108;
         // 
         // row3col16Panel
         // 
         this.row3col16Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col16Panel, 2);
         this.row3col16Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col16Panel.Location = new System.Drawing.Point(301, 140);
         this.row3col16Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col16Panel.Name = "row3col16Panel";
         this.row3col16Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col16Panel.TabIndex = 109;
         // 
         // row3col17Panel
         // 
         this.row3col17Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col17Panel, 2);
         this.row3col17Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col17Panel.Location = new System.Drawing.Point(314, 140);
         this.row3col17Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col17Panel.Name = "row3col17Panel";
         this.row3col17Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col17Panel.TabIndex = 110;
         // 
         // row3col18Panel
         // 
         this.row3col18Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col18Panel, 2);
         this.row3col18Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col18Panel.Location = new System.Drawing.Point(328, 140);
         this.row3col18Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col18Panel.Name = "row3col18Panel";
         this.row3col18Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col18Panel.TabIndex = 111;
         // 
         // row3col19Panel
         // 
         this.row3col19Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col19Panel, 2);
         this.row3col19Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col19Panel.Location = new System.Drawing.Point(341, 140);
         this.row3col19Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col19Panel.Name = "row3col19Panel";
         this.row3col19Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col19Panel.TabIndex = 112;
         // 
         // row3col20Panel
         // 
         this.row3col20Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col20Panel, 2);
         this.row3col20Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col20Panel.Location = new System.Drawing.Point(355, 140);
         this.row3col20Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col20Panel.Name = "row3col20Panel";
         this.row3col20Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col20Panel.TabIndex = 113;
         // 
         // row3col21Panel
         // 
         this.row3col21Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col21Panel, 2);
         this.row3col21Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col21Panel.Location = new System.Drawing.Point(368, 140);
         this.row3col21Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col21Panel.Name = "row3col21Panel";
         this.row3col21Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col21Panel.TabIndex = 114;
         // 
         // row3col22Panel
         // 
         this.row3col22Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col22Panel, 2);
         this.row3col22Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col22Panel.Location = new System.Drawing.Point(382, 140);
         this.row3col22Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col22Panel.Name = "row3col22Panel";
         this.row3col22Panel.Size = new System.Drawing.Size(13, 25);
         this.row3col22Panel.TabIndex = 115;
         // 
         // row3col23Panel
         // 
         this.row3col23Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row3col23Panel, 2);
         this.row3col23Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row3col23Panel.Location = new System.Drawing.Point(395, 140);
         this.row3col23Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row3col23Panel.Name = "row3col23Panel";
         this.row3col23Panel.Size = new System.Drawing.Size(14, 25);
         this.row3col23Panel.TabIndex = 116;
         // 
         // row4col00Panel
         // 
         this.row4col00Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col00Panel, 2);
         this.row4col00Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col00Panel.Location = new System.Drawing.Point(85, 165);
         this.row4col00Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col00Panel.Name = "row4col00Panel";
         this.row4col00Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col00Panel.TabIndex = 117;
         // 
         // row4col01Panel
         // 
         this.row4col01Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col01Panel, 2);
         this.row4col01Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col01Panel.Location = new System.Drawing.Point(98, 165);
         this.row4col01Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col01Panel.Name = "row4col01Panel";
         this.row4col01Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col01Panel.TabIndex = 118;
         // 
         // row4col02Panel
         // 
         this.row4col02Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col02Panel, 2);
         this.row4col02Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col02Panel.Location = new System.Drawing.Point(112, 165);
         this.row4col02Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col02Panel.Name = "row4col02Panel";
         this.row4col02Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col02Panel.TabIndex = 95;
         // 
         // row4col03Panel
         // 
         this.row4col03Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col03Panel, 2);
         this.row4col03Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col03Panel.Location = new System.Drawing.Point(125, 165);
         this.row4col03Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col03Panel.Name = "row4col03Panel";
         this.row4col03Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col03Panel.TabIndex = 120;
         // 
         // row4col04Panel
         // 
         this.row4col04Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col04Panel, 2);
         this.row4col04Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col04Panel.Location = new System.Drawing.Point(139, 165);
         this.row4col04Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col04Panel.Name = "row4col04Panel";
         this.row4col04Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col04Panel.TabIndex = 97;
         // 
         // row4col05Panel
         // 
         this.row4col05Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col05Panel, 2);
         this.row4col05Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col05Panel.Location = new System.Drawing.Point(152, 165);
         this.row4col05Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col05Panel.Name = "row4col05Panel";
         this.row4col05Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col05Panel.TabIndex = 98;
         // 
         // row4col06Panel
         // 
         this.row4col06Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col06Panel, 2);
         this.row4col06Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col06Panel.Location = new System.Drawing.Point(166, 165);
         this.row4col06Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col06Panel.Name = "row4col06Panel";
         this.row4col06Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col06Panel.TabIndex = 123;
         // 
         // row4col07Panel
         // 
         this.row4col07Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col07Panel, 2);
         this.row4col07Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col07Panel.Location = new System.Drawing.Point(179, 165);
         this.row4col07Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col07Panel.Name = "row4col07Panel";
         this.row4col07Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col07Panel.TabIndex = 124;
         // 
         // row4col08Panel
         // 
         this.row4col08Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col08Panel, 2);
         this.row4col08Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col08Panel.Location = new System.Drawing.Point(193, 165);
         this.row4col08Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col08Panel.Name = "row4col08Panel";
         this.row4col08Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col08Panel.TabIndex = 125;
         // 
         // row4col09Panel
         // 
         this.row4col09Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col09Panel, 2);
         this.row4col09Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col09Panel.Location = new System.Drawing.Point(206, 165);
         this.row4col09Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col09Panel.Name = "row4col09Panel";
         this.row4col09Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col09Panel.TabIndex = 126;
         // 
         // row4col10Panel
         // 
         this.row4col10Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col10Panel, 2);
         this.row4col10Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col10Panel.Location = new System.Drawing.Point(220, 165);
         this.row4col10Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col10Panel.Name = "row4col10Panel";
         this.row4col10Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col10Panel.TabIndex = 127;
         // 
         // row4col11Panel
         // 
         this.row4col11Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col11Panel, 2);
         this.row4col11Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col11Panel.Location = new System.Drawing.Point(233, 165);
         this.row4col11Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col11Panel.Name = "row4col11Panel";
         this.row4col11Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col11Panel.TabIndex = 128;
         // 
         // row4col12Panel
         // 
         this.row4col12Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col12Panel, 2);
         this.row4col12Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col12Panel.Location = new System.Drawing.Point(247, 165);
         this.row4col12Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col12Panel.Name = "row4col12Panel";
         this.row4col12Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col12Panel.TabIndex = 129;
         // 
         // row4col13Panel
         // 
         this.row4col13Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col13Panel, 2);
         this.row4col13Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col13Panel.Location = new System.Drawing.Point(260, 165);
         this.row4col13Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col13Panel.Name = "row4col13Panel";
         this.row4col13Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col13Panel.TabIndex = 130;
         // 
         // row4col14Panel
         // 
         this.row4col14Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col14Panel, 2);
         this.row4col14Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col14Panel.Location = new System.Drawing.Point(274, 165);
         this.row4col14Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col14Panel.Name = "row4col14Panel";
         this.row4col14Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col14Panel.TabIndex = 131;
         // 
         // row4col15Panel
         // 
         this.row4col15Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col15Panel, 2);
         this.row4col15Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col15Panel.Location = new System.Drawing.Point(287, 165);
         this.row4col15Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col15Panel.Name = "row4col15Panel";
         this.row4col15Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col15Panel.TabIndex = 132;
         // 
         // row4col16Panel
         // 
         this.row4col16Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col16Panel, 2);
         this.row4col16Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col16Panel.Location = new System.Drawing.Point(301, 165);
         this.row4col16Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col16Panel.Name = "row4col16Panel";
         this.row4col16Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col16Panel.TabIndex = 133;
         // 
         // row4col17Panel
         // 
         this.row4col17Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col17Panel, 2);
         this.row4col17Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col17Panel.Location = new System.Drawing.Point(314, 165);
         this.row4col17Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col17Panel.Name = "row4col17Panel";
         this.row4col17Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col17Panel.TabIndex = 134;
         // 
         // row4col18Panel
         // 
         this.row4col18Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col18Panel, 2);
         this.row4col18Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col18Panel.Location = new System.Drawing.Point(328, 165);
         this.row4col18Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col18Panel.Name = "row4col18Panel";
         this.row4col18Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col18Panel.TabIndex = 135;
         // 
         // row4col19Panel
         // 
         this.row4col19Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col19Panel, 2);
         this.row4col19Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col19Panel.Location = new System.Drawing.Point(341, 165);
         this.row4col19Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col19Panel.Name = "row4col19Panel";
         this.row4col19Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col19Panel.TabIndex = 136;
         // 
         // row4col20Panel
         // 
         this.row4col20Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col20Panel, 2);
         this.row4col20Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col20Panel.Location = new System.Drawing.Point(355, 165);
         this.row4col20Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col20Panel.Name = "row4col20Panel";
         this.row4col20Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col20Panel.TabIndex = 137;
         // 
         // row4col21Panel
         // 
         this.row4col21Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col21Panel, 2);
         this.row4col21Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col21Panel.Location = new System.Drawing.Point(368, 165);
         this.row4col21Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col21Panel.Name = "row4col21Panel";
         this.row4col21Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col21Panel.TabIndex = 138;
         // 
         // row4col22Panel
         // 
         this.row4col22Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col22Panel, 2);
         this.row4col22Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col22Panel.Location = new System.Drawing.Point(382, 165);
         this.row4col22Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col22Panel.Name = "row4col22Panel";
         this.row4col22Panel.Size = new System.Drawing.Size(13, 25);
         this.row4col22Panel.TabIndex = 139;
         // 
         // row4col23Panel
         // 
         this.row4col23Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row4col23Panel, 2);
         this.row4col23Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row4col23Panel.Location = new System.Drawing.Point(395, 165);
         this.row4col23Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row4col23Panel.Name = "row4col23Panel";
         this.row4col23Panel.Size = new System.Drawing.Size(14, 25);
         this.row4col23Panel.TabIndex = 140;
         // 
         // row5col00Panel
         // 
         this.row5col00Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col00Panel, 2);
         this.row5col00Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col00Panel.Location = new System.Drawing.Point(85, 190);
         this.row5col00Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col00Panel.Name = "row5col00Panel";
         this.row5col00Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col00Panel.TabIndex = 141;
         // 
         // row5col01Panel
         // 
         this.row5col01Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col01Panel, 2);
         this.row5col01Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col01Panel.Location = new System.Drawing.Point(98, 190);
         this.row5col01Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col01Panel.Name = "row5col01Panel";
         this.row5col01Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col01Panel.TabIndex = 142;
         // 
         // row5col02Panel
         // 
         this.row5col02Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col02Panel, 2);
         this.row5col02Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col02Panel.Location = new System.Drawing.Point(112, 190);
         this.row5col02Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col02Panel.Name = "row5col02Panel";
         this.row5col02Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col02Panel.TabIndex = 143;
         // 
         // row5col03Panel
         // 
         this.row5col03Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col03Panel, 2);
         this.row5col03Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col03Panel.Location = new System.Drawing.Point(125, 190);
         this.row5col03Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col03Panel.Name = "row5col03Panel";
         this.row5col03Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col03Panel.TabIndex = 71;
         // 
         // row5col04Panel
         // 
         this.row5col04Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col04Panel, 2);
         this.row5col04Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col04Panel.Location = new System.Drawing.Point(139, 190);
         this.row5col04Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col04Panel.Name = "row5col04Panel";
         this.row5col04Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col04Panel.TabIndex = 71;
         // 
         // row5col05Panel
         // 
         this.row5col05Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col05Panel, 2);
         this.row5col05Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col05Panel.Location = new System.Drawing.Point(152, 190);
         this.row5col05Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col05Panel.Name = "row5col05Panel";
         this.row5col05Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col05Panel.TabIndex = 71;
         // 
         // row5col06Panel
         // 
         this.row5col06Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col06Panel, 2);
         this.row5col06Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col06Panel.Location = new System.Drawing.Point(166, 190);
         this.row5col06Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col06Panel.Name = "row5col06Panel";
         this.row5col06Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col06Panel.TabIndex = 71;
         // 
         // row5col07Panel
         // 
         this.row5col07Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col07Panel, 2);
         this.row5col07Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col07Panel.Location = new System.Drawing.Point(179, 190);
         this.row5col07Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col07Panel.Name = "row5col07Panel";
         this.row5col07Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col07Panel.TabIndex = 71;
         // 
         // row5col08Panel
         // 
         this.row5col08Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col08Panel, 2);
         this.row5col08Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col08Panel.Location = new System.Drawing.Point(193, 190);
         this.row5col08Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col08Panel.Name = "row5col08Panel";
         this.row5col08Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col08Panel.TabIndex = 71;
         // 
         // row5col09Panel
         // 
         this.row5col09Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col09Panel, 2);
         this.row5col09Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col09Panel.Location = new System.Drawing.Point(206, 190);
         this.row5col09Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col09Panel.Name = "row5col09Panel";
         this.row5col09Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col09Panel.TabIndex = 71;
         // 
         // row5col10Panel
         // 
         this.row5col10Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col10Panel, 2);
         this.row5col10Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col10Panel.Location = new System.Drawing.Point(220, 190);
         this.row5col10Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col10Panel.Name = "row5col10Panel";
         this.row5col10Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col10Panel.TabIndex = 71;
         // 
         // row5col11Panel
         // 
         this.row5col11Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col11Panel, 2);
         this.row5col11Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col11Panel.Location = new System.Drawing.Point(233, 190);
         this.row5col11Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col11Panel.Name = "row5col11Panel";
         this.row5col11Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col11Panel.TabIndex = 71;
         // 
         // row5col12Panel
         // 
         this.row5col12Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col12Panel, 2);
         this.row5col12Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col12Panel.Location = new System.Drawing.Point(247, 190);
         this.row5col12Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col12Panel.Name = "row5col12Panel";
         this.row5col12Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col12Panel.TabIndex = 71;
         // 
         // row5col13Panel
         // 
         this.row5col13Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col13Panel, 2);
         this.row5col13Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col13Panel.Location = new System.Drawing.Point(260, 190);
         this.row5col13Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col13Panel.Name = "row5col13Panel";
         this.row5col13Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col13Panel.TabIndex = 71;
         // 
         // row5col14Panel
         // 
         this.row5col14Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col14Panel, 2);
         this.row5col14Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col14Panel.Location = new System.Drawing.Point(274, 190);
         this.row5col14Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col14Panel.Name = "row5col14Panel";
         this.row5col14Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col14Panel.TabIndex = 71;
         // 
         // row5col15Panel
         // 
         this.row5col15Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col15Panel, 2);
         this.row5col15Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col15Panel.Location = new System.Drawing.Point(287, 190);
         this.row5col15Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col15Panel.Name = "row5col15Panel";
         this.row5col15Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col15Panel.TabIndex = 71;
         // 
         // row5col16Panel
         // 
         this.row5col16Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col16Panel, 2);
         this.row5col16Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col16Panel.Location = new System.Drawing.Point(301, 190);
         this.row5col16Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col16Panel.Name = "row5col16Panel";
         this.row5col16Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col16Panel.TabIndex = 71;
         // 
         // row5col17Panel
         // 
         this.row5col17Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col17Panel, 2);
         this.row5col17Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col17Panel.Location = new System.Drawing.Point(314, 190);
         this.row5col17Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col17Panel.Name = "row5col17Panel";
         this.row5col17Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col17Panel.TabIndex = 71;
         // 
         // row5col18Panel
         // 
         this.row5col18Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col18Panel, 2);
         this.row5col18Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col18Panel.Location = new System.Drawing.Point(328, 190);
         this.row5col18Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col18Panel.Name = "row5col18Panel";
         this.row5col18Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col18Panel.TabIndex = 71;
         // 
         // row5col19Panel
         // 
         this.row5col19Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col19Panel, 2);
         this.row5col19Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col19Panel.Location = new System.Drawing.Point(341, 190);
         this.row5col19Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col19Panel.Name = "row5col19Panel";
         this.row5col19Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col19Panel.TabIndex = 71;
         // 
         // row5col20Panel
         // 
         this.row5col20Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col20Panel, 2);
         this.row5col20Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col20Panel.Location = new System.Drawing.Point(355, 190);
         this.row5col20Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col20Panel.Name = "row5col20Panel";
         this.row5col20Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col20Panel.TabIndex = 71;
         // 
         // row5col21Panel
         // 
         this.row5col21Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col21Panel, 2);
         this.row5col21Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col21Panel.Location = new System.Drawing.Point(368, 190);
         this.row5col21Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col21Panel.Name = "row5col21Panel";
         this.row5col21Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col21Panel.TabIndex = 71;
         // 
         // row5col22Panel
         // 
         this.row5col22Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col22Panel, 2);
         this.row5col22Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col22Panel.Location = new System.Drawing.Point(382, 190);
         this.row5col22Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col22Panel.Name = "row5col22Panel";
         this.row5col22Panel.Size = new System.Drawing.Size(13, 25);
         this.row5col22Panel.TabIndex = 71;
         // 
         // row5col23Panel
         // 
         this.row5col23Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row5col23Panel, 2);
         this.row5col23Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row5col23Panel.Location = new System.Drawing.Point(395, 190);
         this.row5col23Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row5col23Panel.Name = "row5col23Panel";
         this.row5col23Panel.Size = new System.Drawing.Size(14, 25);
         this.row5col23Panel.TabIndex = 71;
         // 
         // row6col00Panel
         // 
         this.row6col00Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col00Panel, 2);
         this.row6col00Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col00Panel.Location = new System.Drawing.Point(85, 215);
         this.row6col00Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col00Panel.Name = "row6col00Panel";
         this.row6col00Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col00Panel.TabIndex = 71;
         // 
         // row6col01Panel
         // 
         this.row6col01Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col01Panel, 2);
         this.row6col01Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col01Panel.Location = new System.Drawing.Point(98, 215);
         this.row6col01Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col01Panel.Name = "row6col01Panel";
         this.row6col01Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col01Panel.TabIndex = 144;
         // 
         // row6col02Panel
         // 
         this.row6col02Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col02Panel, 2);
         this.row6col02Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col02Panel.Location = new System.Drawing.Point(112, 215);
         this.row6col02Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col02Panel.Name = "row6col02Panel";
         this.row6col02Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col02Panel.TabIndex = 71;
         // 
         // row6col03Panel
         // 
         this.row6col03Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col03Panel, 2);
         this.row6col03Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col03Panel.Location = new System.Drawing.Point(125, 215);
         this.row6col03Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col03Panel.Name = "row6col03Panel";
         this.row6col03Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col03Panel.TabIndex = 71;
         // 
         // row6col04Panel
         // 
         this.row6col04Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col04Panel, 2);
         this.row6col04Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col04Panel.Location = new System.Drawing.Point(139, 215);
         this.row6col04Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col04Panel.Name = "row6col04Panel";
         this.row6col04Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col04Panel.TabIndex = 71;
         // 
         // row6col05Panel
         // 
         this.row6col05Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col05Panel, 2);
         this.row6col05Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col05Panel.Location = new System.Drawing.Point(152, 215);
         this.row6col05Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col05Panel.Name = "row6col05Panel";
         this.row6col05Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col05Panel.TabIndex = 71;
         // 
         // row6col06Panel
         // 
         this.row6col06Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col06Panel, 2);
         this.row6col06Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col06Panel.Location = new System.Drawing.Point(166, 215);
         this.row6col06Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col06Panel.Name = "row6col06Panel";
         this.row6col06Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col06Panel.TabIndex = 71;
         // 
         // row6col07Panel
         // 
         this.row6col07Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col07Panel, 2);
         this.row6col07Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col07Panel.Location = new System.Drawing.Point(179, 215);
         this.row6col07Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col07Panel.Name = "row6col07Panel";
         this.row6col07Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col07Panel.TabIndex = 71;
         // 
         // row6col08Panel
         // 
         this.row6col08Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col08Panel, 2);
         this.row6col08Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col08Panel.Location = new System.Drawing.Point(193, 215);
         this.row6col08Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col08Panel.Name = "row6col08Panel";
         this.row6col08Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col08Panel.TabIndex = 71;
         // 
         // row6col09Panel
         // 
         this.row6col09Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col09Panel, 2);
         this.row6col09Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col09Panel.Location = new System.Drawing.Point(206, 215);
         this.row6col09Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col09Panel.Name = "row6col09Panel";
         this.row6col09Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col09Panel.TabIndex = 71;
         // 
         // row6col10Panel
         // 
         this.row6col10Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col10Panel, 2);
         this.row6col10Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col10Panel.Location = new System.Drawing.Point(220, 215);
         this.row6col10Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col10Panel.Name = "row6col10Panel";
         this.row6col10Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col10Panel.TabIndex = 71;
         // 
         // row6col11Panel
         // 
         this.row6col11Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col11Panel, 2);
         this.row6col11Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col11Panel.Location = new System.Drawing.Point(233, 215);
         this.row6col11Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col11Panel.Name = "row6col11Panel";
         this.row6col11Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col11Panel.TabIndex = 71;
         // 
         // row6col12Panel
         // 
         this.row6col12Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col12Panel, 2);
         this.row6col12Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col12Panel.Location = new System.Drawing.Point(247, 215);
         this.row6col12Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col12Panel.Name = "row6col12Panel";
         this.row6col12Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col12Panel.TabIndex = 71;
         // 
         // row6col13Panel
         // 
         this.row6col13Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col13Panel, 2);
         this.row6col13Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col13Panel.Location = new System.Drawing.Point(260, 215);
         this.row6col13Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col13Panel.Name = "row6col13Panel";
         this.row6col13Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col13Panel.TabIndex = 71;
         // 
         // row6col14Panel
         // 
         this.row6col14Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col14Panel, 2);
         this.row6col14Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col14Panel.Location = new System.Drawing.Point(274, 215);
         this.row6col14Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col14Panel.Name = "row6col14Panel";
         this.row6col14Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col14Panel.TabIndex = 71;
         // 
         // row6col15Panel
         // 
         this.row6col15Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col15Panel, 2);
         this.row6col15Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col15Panel.Location = new System.Drawing.Point(287, 215);
         this.row6col15Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col15Panel.Name = "row6col15Panel";
         this.row6col15Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col15Panel.TabIndex = 71;
         // 
         // row6col16Panel
         // 
         this.row6col16Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col16Panel, 2);
         this.row6col16Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col16Panel.Location = new System.Drawing.Point(301, 215);
         this.row6col16Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col16Panel.Name = "row6col16Panel";
         this.row6col16Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col16Panel.TabIndex = 71;
         // 
         // row6col17Panel
         // 
         this.row6col17Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col17Panel, 2);
         this.row6col17Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col17Panel.Location = new System.Drawing.Point(314, 215);
         this.row6col17Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col17Panel.Name = "row6col17Panel";
         this.row6col17Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col17Panel.TabIndex = 71;
         // 
         // row6col18Panel
         // 
         this.row6col18Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col18Panel, 2);
         this.row6col18Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col18Panel.Location = new System.Drawing.Point(328, 215);
         this.row6col18Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col18Panel.Name = "row6col18Panel";
         this.row6col18Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col18Panel.TabIndex = 71;
         // 
         // row6col19Panel
         // 
         this.row6col19Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col19Panel, 2);
         this.row6col19Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col19Panel.Location = new System.Drawing.Point(341, 215);
         this.row6col19Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col19Panel.Name = "row6col19Panel";
         this.row6col19Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col19Panel.TabIndex = 71;
         // 
         // row6col20Panel
         // 
         this.row6col20Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col20Panel, 2);
         this.row6col20Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col20Panel.Location = new System.Drawing.Point(355, 215);
         this.row6col20Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col20Panel.Name = "row6col20Panel";
         this.row6col20Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col20Panel.TabIndex = 71;
         // 
         // row6col21Panel
         // 
         this.row6col21Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col21Panel, 2);
         this.row6col21Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col21Panel.Location = new System.Drawing.Point(368, 215);
         this.row6col21Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col21Panel.Name = "row6col21Panel";
         this.row6col21Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col21Panel.TabIndex = 71;
         // 
         // row6col22Panel
         // 
         this.row6col22Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col22Panel, 2);
         this.row6col22Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col22Panel.Location = new System.Drawing.Point(382, 215);
         this.row6col22Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col22Panel.Name = "row6col22Panel";
         this.row6col22Panel.Size = new System.Drawing.Size(13, 25);
         this.row6col22Panel.TabIndex = 71;
         // 
         // row6col23Panel
         // 
         this.row6col23Panel.BackColor = System.Drawing.SystemColors.HotTrack;
         this.layout.SetColumnSpan(this.row6col23Panel, 2);
         this.row6col23Panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.row6col23Panel.Location = new System.Drawing.Point(395, 215);
         this.row6col23Panel.Margin = new System.Windows.Forms.Padding(0);
         this.row6col23Panel.Name = "row6col23Panel";
         this.row6col23Panel.Size = new System.Drawing.Size(14, 25);
         this.row6col23Panel.TabIndex = 71;
         // 
         // allButton
         // 
         this.layout.SetColumnSpan(this.allButton, 2);
         this.allButton.Dock = System.Windows.Forms.DockStyle.Fill;
         this.allButton.Location = new System.Drawing.Point(0, 40);
         this.allButton.Margin = new System.Windows.Forms.Padding(0);
         this.allButton.Name = "allButton";
         this.allButton.Size = new System.Drawing.Size(85, 25);
         this.allButton.TabIndex = 0;
         this.allButton.Text = "All";
         this.allButton.UseVisualStyleBackColor = true;
         // 
         // selectionDescriptionPanel
         // 
         this.layout.SetColumnSpan(this.selectionDescriptionPanel, 50);
         this.selectionDescriptionPanel.Controls.Add(this.selectionDescriptionLabel);
         this.selectionDescriptionPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.selectionDescriptionPanel.Location = new System.Drawing.Point(0, 251);
         this.selectionDescriptionPanel.Margin = new System.Windows.Forms.Padding(0);
         this.selectionDescriptionPanel.Name = "selectionDescriptionPanel";
         this.selectionDescriptionPanel.Size = new System.Drawing.Size(409, 30);
         this.selectionDescriptionPanel.TabIndex = 170;
         // 
         // selectionDescriptionLabel
         // 
         this.selectionDescriptionLabel.AutoSize = true;
         this.selectionDescriptionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.selectionDescriptionLabel.Location = new System.Drawing.Point(0, 0);
         this.selectionDescriptionLabel.Margin = new System.Windows.Forms.Padding(0);
         this.selectionDescriptionLabel.Name = "selectionDescriptionLabel";
         this.selectionDescriptionLabel.Size = new System.Drawing.Size(16, 13);
         this.selectionDescriptionLabel.TabIndex = 0;
         this.selectionDescriptionLabel.Text = "...";
         // 
         // toolTip
         // 
         this.toolTip.AutoPopDelay = 2000;
         this.toolTip.InitialDelay = 500;
         this.toolTip.ReshowDelay = 100;
         this.toolTip.UseAnimation = false;
         this.toolTip.UseFading = false;
         // 
         // h24Label
         // 
         this.layout.SetColumnSpan(this.h24Label, 2);
         this.h24Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h24Label.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
         this.h24Label.ImageIndex = 0;
         this.h24Label.ImageList = this.imageList;
         this.h24Label.Location = new System.Drawing.Point(399, 0);
         this.h24Label.Margin = new System.Windows.Forms.Padding(0);
         this.h24Label.Name = "h24Label";
         this.h24Label.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
         this.h24Label.Size = new System.Drawing.Size(19, 40);
         this.h24Label.TabIndex = 24;
         this.h24Label.Text = "24";
         this.h24Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h12Label
         // 
         this.layout.SetColumnSpan(this.h12Label, 2);
         this.h12Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h12Label.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
         this.h12Label.ImageIndex = 1;
         this.h12Label.ImageList = this.imageList;
         this.h12Label.Location = new System.Drawing.Point(237, 0);
         this.h12Label.Margin = new System.Windows.Forms.Padding(0);
         this.h12Label.Name = "h12Label";
         this.h12Label.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
         this.h12Label.Size = new System.Drawing.Size(19, 40);
         this.h12Label.TabIndex = 12;
         this.h12Label.Text = "12";
         this.h12Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // h00Label
         // 
         this.layout.SetColumnSpan(this.h00Label, 2);
         this.h00Label.Dock = System.Windows.Forms.DockStyle.Fill;
         this.h00Label.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
         this.h00Label.ImageIndex = 0;
         this.h00Label.ImageList = this.imageList;
         this.h00Label.Location = new System.Drawing.Point(75, 0);
         this.h00Label.Margin = new System.Windows.Forms.Padding(0);
         this.h00Label.Name = "h00Label";
         this.h00Label.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
         this.h00Label.Size = new System.Drawing.Size(19, 40);
         this.h00Label.TabIndex = 0;
         this.h00Label.Text = "0";
         this.h00Label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
         // 
         // LogonHoursControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.containerPanel);
         this.Margin = new System.Windows.Forms.Padding(0);
         this.MinimumSize = new System.Drawing.Size(571, 276);
         this.Name = "LogonHoursControl";
         this.Size = new System.Drawing.Size(571, 276);
         this.containerPanel.ResumeLayout(false);
         this.radioContainerPanel.ResumeLayout(false);
         this.deniedPanel.ResumeLayout(false);
         this.deniedPanel.PerformLayout();
         this.permittedPanel.ResumeLayout(false);
         this.permittedPanel.PerformLayout();
         this.layout.ResumeLayout(false);
         this.selectionDescriptionPanel.ResumeLayout(false);
         this.selectionDescriptionPanel.PerformLayout();
         this.ResumeLayout(false);

      }

      #endregion

   }
}
