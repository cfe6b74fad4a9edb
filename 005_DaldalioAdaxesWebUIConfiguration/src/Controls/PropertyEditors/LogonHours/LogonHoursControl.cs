/*
 * Backs an editor for a 7-by-24 grid of hour cells: 168 Panels, each tied to one bit of a
 * BitArray, plus day buttons, hour-column buttons and two radio buttons. SetData stores the result
 * of ControlData.GetCopy and rebuilds the control. The bits are loaded from
 * Helper.GetLocalHoursBytes, the button and panel arrays are built and labelled, the panels are
 * painted, and a new SelectionAdapter receives that same BitArray together with the panels and
 * buttons. GetData packs the bits into 21 bytes and stores what Helper.GetUTCHoursBytes returns in
 * a new ControlData copy. GetData relies on controlData, which only SetData assigns, so SetData
 * must run first.
 */
using Daldalio.Adaxes.WinForms.Common.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.LogonHours
{
    internal partial class LogonHoursControl : UserControl
    {
        /// <summary>
        /// Starts as 168 set bits, one per grid cell. InitStructures replaces this object on every
        /// SetData, so anything holding the old instance stops seeing later edits.
        /// </summary>
        private BitArray localBits = new BitArray(168, true);

        /// <summary>
        /// Set only by SetData, from ControlData.GetCopy. It supplies day names, the 24-hour flag
        /// and tooltip input, and GetData copies it again.
        /// </summary>
        private ControlData controlData;
        /// <summary>
        /// Recreated on every InitControl call. It holds references to localBits and to the panel
        /// and button arrays built just before it.
        /// </summary>
        private SelectionAdapter selectionAdapter;

        /// <summary>
        /// Seven day buttons in row order. Each Tag holds the DayOfWeek that InitDaysButtons
        /// assigns to that row.
        /// </summary>
        Button[] weekButtons;
        /// <summary>
        /// The 24 hour-column buttons, in column order 0 to 23.
        /// </summary>
        Button[] hoursButtons;
        /// <summary>
        /// All 168 cells in row-major order, so index = row * 24 + column. For example, row 1,
        /// column 6 is index 30. Each panel's Tag stores this index, and the index is also the bit
        /// position in localBits.
        /// </summary>
        Panel[] bitsPanels;

        /// <summary>
        /// Disposed in Dispose when disposing is true.
        /// </summary>
        private IContainer components;
        private Panel containerPanel;
        private TableLayoutPanel layout;
        /// <summary>
        /// These 13 labels mark every second hour, from h00 to h24. InitTopLineHours sets their
        /// text.
        /// </summary>
        private Label h00Label;
        private Label h02Label;
        private Label h01Label;
        /// <summary>
        /// The cell panels are declared in scattered order. InitStructures puts them into row-major
        /// order, so their names, not their declaration order, decide where each one lands in
        /// bitsPanels.
        /// </summary>
        private Panel row0col00Panel;
        private Label h03Label;
        private Panel row0col01Panel;
        private Panel row0col02Panel;
        private Panel row0col03Panel;
        private Panel row0col04Panel;
        private Label h09Label;
        private Label h08Label;
        private Label h07Label;
        private Label h06Label;
        private Label h05Label;
        private Label h04Label;
        private Label h10Label;
        private Panel row0col05Panel;
        private Panel row0col06Panel;
        private Panel row0col07Panel;
        private Panel row0col08Panel;
        private Panel row0col09Panel;
        private Label h13Label;
        private Label h12Label;
        private Label h11Label;
        private Panel row0col10Panel;
        private Panel row0col11Panel;
        private Panel row0col12Panel;
        private Panel row0col13Panel;
        private Label h16Label;
        private Label h15Label;
        private Label h14Label;
        private Label h17Label;
        private Label h18Label;
        private Label h19Label;
        private Label h20Label;
        private Panel row0col14Panel;
        private Panel row0col15Panel;
        private Panel row0col16Panel;
        private Panel row0col17Panel;
        private Panel row0col18Panel;
        private Panel row0col19Panel;
        private Label h21Label;
        private Panel row0col20Panel;
        private Panel row0col21Panel;
        private Panel row0col22Panel;
        private Panel row0col23Panel;
        private Label h22Label;
        private Label h23Label;
        private Label h24Label;
        private Panel row1col00Panel;
        private Panel row1col01Panel;
        private Panel row1col02Panel;
        private Panel row1col03Panel;
        private Panel row1col04Panel;
        private Panel row1col05Panel;
        private Panel row1col06Panel;
        private Panel row1col07Panel;
        private Panel row1col08Panel;
        private Panel row1col09Panel;
        private Panel row1col10Panel;
        private Panel row1col11Panel;
        private Panel row1col12Panel;
        private Panel row1col13Panel;
        private Panel row1col14Panel;
        private Panel row1col15Panel;
        private Panel row1col16Panel;
        private Panel row1col17Panel;
        private Panel row1col18Panel;
        private Panel row1col19Panel;
        private Panel row1col20Panel;
        private Panel row1col21Panel;
        private Panel row1col22Panel;
        private Panel row1col23Panel;
        private Panel row2col00Panel;
        private Panel row2col01Panel;
        private Panel row2col02Panel;
        private Panel row2col03Panel;
        private Panel row2col04Panel;
        private Panel row2col05Panel;
        private Panel row2col06Panel;
        private Panel row2col07Panel;
        private Panel row2col08Panel;
        private Panel row2col09Panel;
        private Panel row2col10Panel;
        private Panel row2col11Panel;
        private Panel row2col12Panel;
        private Panel row2col13Panel;
        private Panel row2col14Panel;
        private Panel row2col15Panel;
        private Panel row2col16Panel;
        private Panel row2col17Panel;
        private Panel row2col18Panel;
        private Panel row2col19Panel;
        private Panel row2col20Panel;
        private Panel row2col21Panel;
        private Panel row2col22Panel;
        private Panel row2col23Panel;
        private Panel row3col00Panel;
        private Panel row3col01Panel;
        private Panel row3col03Panel;
        private Panel row3col06Panel;
        private Panel row3col07Panel;
        private Panel row3col08Panel;
        private Panel row3col09Panel;
        private Panel row3col10Panel;
        private Panel row3col11Panel;
        private Panel row3col12Panel;
        private Panel row3col13Panel;
        private Panel row3col14Panel;
        private Panel row3col15Panel;
        private Panel row3col16Panel;
        private Panel row3col17Panel;
        private Panel row3col18Panel;
        private Panel row3col19Panel;
        private Panel row3col20Panel;
        private Panel row3col21Panel;
        private Panel row3col22Panel;
        private Panel row3col23Panel;
        private Panel row4col00Panel;
        private Panel row4col01Panel;
        private Panel row3col02Panel;
        private Panel row4col02Panel;
        private Panel row4col03Panel;
        private Panel row3col04Panel;
        private Panel row4col04Panel;
        private Panel row3col05Panel;
        private Panel row4col05Panel;
        private Panel row4col06Panel;
        private Panel row4col07Panel;
        private Panel row4col08Panel;
        private Panel row4col09Panel;
        private Panel row4col10Panel;
        private Panel row4col11Panel;
        private Panel row4col12Panel;
        private Panel row4col13Panel;
        private Panel row4col14Panel;
        private Panel row4col15Panel;
        private Panel row4col16Panel;
        private Panel row4col17Panel;
        private Panel row4col18Panel;
        private Panel row4col19Panel;
        private Panel row4col20Panel;
        private Panel row4col21Panel;
        private Panel row4col22Panel;
        private Panel row4col23Panel;
        private Panel row6col23Panel;
        private Panel row6col22Panel;
        private Panel row6col21Panel;
        private Panel row6col20Panel;
        private Panel row6col19Panel;
        private Panel row6col18Panel;
        private Panel row6col17Panel;
        private Panel row6col16Panel;
        private Panel row6col15Panel;
        private Panel row6col14Panel;
        private Panel row6col13Panel;
        private Panel row6col12Panel;
        private Panel row6col11Panel;
        private Panel row6col10Panel;
        private Panel row6col09Panel;
        private Panel row6col08Panel;
        private Panel row6col07Panel;
        private Panel row6col06Panel;
        private Panel row6col05Panel;
        private Panel row6col04Panel;
        private Panel row6col03Panel;
        private Panel row6col02Panel;
        private Panel row6col00Panel;
        private Panel row5col03Panel;
        private Panel row5col04Panel;
        private Panel row5col05Panel;
        private Panel row5col06Panel;
        private Panel row5col07Panel;
        private Panel row5col08Panel;
        private Panel row5col09Panel;
        private Panel row5col10Panel;
        private Panel row5col11Panel;
        private Panel row5col12Panel;
        private Panel row5col13Panel;
        private Panel row5col14Panel;
        private Panel row5col15Panel;
        private Panel row5col16Panel;
        private Panel row5col17Panel;
        private Panel row5col18Panel;
        private Panel row5col19Panel;
        private Panel row5col20Panel;
        private Panel row5col21Panel;
        private Panel row5col22Panel;
        private Panel row5col23Panel;
        private Panel row5col00Panel;
        private Panel row5col01Panel;
        private Panel row5col02Panel;
        private Panel row6col01Panel;
        /// <summary>
        /// Its text is set from resources in InitControl, and it is handed to the SelectionAdapter.
        /// </summary>
        private Button allButton;
        private Button h24Button;
        private Button h23Button;
        private Button h22Button;
        private Button h21Button;
        private Button h20Button;
        private Button h19Button;
        private Button h18Button;
        private Button h17Button;
        private Button h16Button;
        private Button h15Button;
        private Button h14Button;
        private Button h13Button;
        private Button h12Button;
        private Button h11Button;
        private Button h10Button;
        private Button h09Button;
        private Button h08Button;
        private Button h07Button;
        private Button h06Button;
        private Button h05Button;
        private Button h04Button;
        private Button h03Button;
        private Button h02Button;
        private Button h01Button;
        /// <summary>
        /// Their captions and Tags come from Helper.GetLocalWeek in InitDaysButtons, so row 1 need
        /// not be any fixed weekday.
        /// </summary>
        private Button day7Button;
        private Button day6Button;
        private Button day5Button;
        private Button day4Button;
        private Button day3Button;
        private Button day2Button;
        private Button day1Button;
        private ImageList imageList;
        /// <summary>
        /// Supplies the hover text for every hour button and every cell panel.
        /// </summary>
        private ToolTip toolTip;
        /// <summary>
        /// The permitted and denied radio buttons sit next to colour swatches that the constructor
        /// fills with Helper.PermittedColor and Helper.DeniedColor.
        /// </summary>
        private Panel radioContainerPanel;
        private Panel deniedPanel;
        private RadioButton logonDeniedRb;
        private Panel logonDeniedPanel;
        private Panel permittedPanel;
        private RadioButton logonPermittedRb;
        private Panel logonPermittedPanel;
        /// <summary>
        /// Passed to the SelectionAdapter as the label it is given for describing the selection.
        /// </summary>
        private Panel selectionDescriptionPanel;
        private Label selectionDescriptionLabel;

        public LogonHoursControl()
        {
            // These flags make the control paint itself, double-buffered and opaque, and redraw on
            // resize, which cuts flicker across the many small cell panels.
            const ControlStyles optimalStyles
                 = ControlStyles.AllPaintingInWmPaint
                 | ControlStyles.ContainerControl
                 | ControlStyles.DoubleBuffer
                 | ControlStyles.Opaque
                 | ControlStyles.OptimizedDoubleBuffer
                 | ControlStyles.UserPaint
                 | ControlStyles.ResizeRedraw
                 | ControlStyles.SupportsTransparentBackColor;
            SetStyle(optimalStyles, true);
            // Turning this off keeps the control's Text from being used as its accessible name.
            SetStyle(ControlStyles.UseTextForAccessibility, false);
            // Runs after SetStyle, so the child controls are created with the styles already
            // applied. The fields used below exist only after this call.
            InitializeComponent();

            // The swatch colours match the colours Helper uses for permitted and denied, so the
            // legend agrees with the painted cells.
            logonPermittedRb.Text = Resources.Strings.LogonPermittedText;
            logonPermittedPanel.BackColor = Helper.PermittedColor;
            logonDeniedRb.Text = Resources.Strings.LogonDeniedText;
            logonDeniedPanel.BackColor = Helper.DeniedColor;
        }

        /// <summary>
        /// The caller's object is not kept: the control stores what ControlData.GetCopy returns and
        /// rebuilds all arrays, bits and the SelectionAdapter from it.
        /// </summary>
        internal void SetData(ControlData data)
        {
            // The wait cursor covers both the copy and the full rebuild, which touches all 168
            // panels.
            using (new WaitCursor())
            {
                this.controlData = ControlData.GetCopy(data);
                InitControl();
            }
        }

        private void InitControl()
        {
            // Layout is suspended and the grid hidden during the rebuild, so hundreds of property
            // changes do not each trigger a relayout or repaint.
            containerPanel.SuspendLayout();
            layout.SuspendLayout();
            layout.Visible = false;

            // Must run first. InitDaysButtons needs weekButtons, RefreshPanels needs localBits and
            // bitsPanels, and the SelectionAdapter constructor receives all of them.
            InitStructures();

            allButton.Text = Resources.Strings.AllText;

            InitDaysButtons();
            InitTopLineButtons();
            InitTopLineHours();
            // Colours every panel from its bit before the grid becomes visible again.
            Helper.RefreshPanels(localBits, bitsPanels);

            // The adapter gets the same BitArray object, not a copy, so any bit changes it makes
            // are exactly what GetData later packs.
            this.selectionAdapter = new SelectionAdapter(controlData,
                localBits,
                layout,
                logonPermittedRb,
                logonDeniedRb,
                selectionDescriptionLabel,
                allButton,
                bitsPanels, weekButtons, hoursButtons);
            // Called with (0, 0) while the grid is still hidden and layout is suspended.
            selectionAdapter.ChangeSelectionBox(0, 0);

            // ResumeLayout(false) skips an immediate layout pass; the layout happens when the grid
            // is shown on the next line.
            layout.ResumeLayout(false);
            containerPanel.ResumeLayout(false);
            layout.Visible = true;
        }

        private void InitTopLineHours()
        {
            // The labels sit at every second hour. In 24-hour mode the last label reads 0 again,
            // because column 24 is the end of the day.
            if (controlData.Is24H)
            {
                h00Label.Text = "0";
                h02Label.Text = "2";
                h04Label.Text = "4";
                h06Label.Text = "6";
                h08Label.Text = "8";
                h10Label.Text = "10";
                h12Label.Text = "12";
                h14Label.Text = "14";
                h16Label.Text = "16";
                h18Label.Text = "18";
                h20Label.Text = "20";
                h22Label.Text = "22";
                h24Label.Text = "0";
            }
            else
            {
                // In 12-hour mode the numbering restarts after 12: the labels run 12, 2, 4 ... 10,
                // then 12 at noon, 2 ... 10, and 12 at the end of the day.
                h00Label.Text = "12";
                h02Label.Text = "2";
                h04Label.Text = "4";
                h06Label.Text = "6";
                h08Label.Text = "8";
                h10Label.Text = "10";
                h12Label.Text = "12";
                h14Label.Text = "2";
                h16Label.Text = "4";
                h18Label.Text = "6";
                h20Label.Text = "8";
                h22Label.Text = "10";
                h24Label.Text = "12";
            }
        }

        private void InitTopLineButtons()
        {
            // Same buttons and order as hoursButtons, rebuilt locally so the tooltip index i lines
            // up with column i (0 to 23).
            Button[] buttons = new Button[]{
                h01Button, h02Button, h03Button, h04Button, 
                h05Button, h06Button, h07Button, h08Button, 
                h09Button, h10Button, h11Button, h12Button, 
                h13Button, h14Button, h15Button, h16Button, 
                h17Button, h18Button, h19Button, h20Button, 
                h21Button, h22Button, h23Button, h24Button};
            for (int i = 0; i < buttons.Length; i++)
            {
                // Column index i is passed to Helper, which returns the tooltip text for that hour
                // column.
                toolTip.SetToolTip(buttons[i], Helper.GetHourColumnTooltipText(i));
            }
        }

        private void InitStructures()
        {
            // BitArray(byte[]) gives 8 bits per byte, least significant bit first, so 21 bytes
            // give 168 bits. Cell index 30 maps to byte 3, bit 6.
            byte[] bytes = Helper.GetLocalHoursBytes(controlData);
            localBits = new BitArray(bytes);

            weekButtons = new Button[] { day1Button, day2Button, day3Button, day4Button, day5Button, day6Button, day7Button };
            hoursButtons = new Button[] {
                h01Button, h02Button, h03Button, h04Button, 
                h05Button, h06Button, h07Button, h08Button, 
                h09Button, h10Button, h11Button, h12Button, 
                h13Button, h14Button, h15Button, h16Button, 
                h17Button, h18Button, h19Button, h20Button, 
                h21Button, h22Button, h23Button, h24Button };
            // Row-major: row r, column c sits at r * 24 + c. This must match the bit order in
            // localBits and the cell index passed to the tooltip helper.
            bitsPanels = new Panel[]{
                row0col00Panel, row0col01Panel, row0col02Panel, row0col03Panel, row0col04Panel, row0col05Panel, row0col06Panel, row0col07Panel, 
                row0col08Panel, row0col09Panel, row0col10Panel, row0col11Panel, row0col12Panel, row0col13Panel, row0col14Panel, row0col15Panel, 
                row0col16Panel, row0col17Panel, row0col18Panel, row0col19Panel, row0col20Panel, row0col21Panel, row0col22Panel, row0col23Panel, 

                row1col00Panel, row1col01Panel, row1col02Panel, row1col03Panel, row1col04Panel, row1col05Panel, row1col06Panel, row1col07Panel, 
                row1col08Panel, row1col09Panel, row1col10Panel, row1col11Panel, row1col12Panel, row1col13Panel, row1col14Panel, row1col15Panel, 
                row1col16Panel, row1col17Panel, row1col18Panel, row1col19Panel, row1col20Panel, row1col21Panel, row1col22Panel, row1col23Panel,

                row2col00Panel, row2col01Panel, row2col02Panel, row2col03Panel, row2col04Panel, row2col05Panel, row2col06Panel, row2col07Panel, 
                row2col08Panel, row2col09Panel, row2col10Panel, row2col11Panel, row2col12Panel, row2col13Panel, row2col14Panel, row2col15Panel, 
                row2col16Panel, row2col17Panel, row2col18Panel, row2col19Panel, row2col20Panel, row2col21Panel, row2col22Panel, row2col23Panel,

                row3col00Panel, row3col01Panel, row3col02Panel, row3col03Panel, row3col04Panel, row3col05Panel, row3col06Panel, row3col07Panel, 
                row3col08Panel, row3col09Panel, row3col10Panel, row3col11Panel, row3col12Panel, row3col13Panel, row3col14Panel, row3col15Panel, 
                row3col16Panel, row3col17Panel, row3col18Panel, row3col19Panel, row3col20Panel, row3col21Panel, row3col22Panel, row3col23Panel,

                row4col00Panel, row4col01Panel, row4col02Panel, row4col03Panel, row4col04Panel, row4col05Panel, row4col06Panel, row4col07Panel, 
                row4col08Panel, row4col09Panel, row4col10Panel, row4col11Panel, row4col12Panel, row4col13Panel, row4col14Panel, row4col15Panel, 
                row4col16Panel, row4col17Panel, row4col18Panel, row4col19Panel, row4col20Panel, row4col21Panel, row4col22Panel, row4col23Panel,

                row5col00Panel, row5col01Panel, row5col02Panel, row5col03Panel, row5col04Panel, row5col05Panel, row5col06Panel, row5col07Panel, 
                row5col08Panel, row5col09Panel, row5col10Panel, row5col11Panel, row5col12Panel, row5col13Panel, row5col14Panel, row5col15Panel, 
                row5col16Panel, row5col17Panel, row5col18Panel, row5col19Panel, row5col20Panel, row5col21Panel, row5col22Panel, row5col23Panel,

                row6col00Panel, row6col01Panel, row6col02Panel, row6col03Panel, row6col04Panel, row6col05Panel, row6col06Panel, row6col07Panel, 
                row6col08Panel, row6col09Panel, row6col10Panel, row6col11Panel, row6col12Panel, row6col13Panel, row6col14Panel, row6col15Panel, 
                row6col16Panel, row6col17Panel, row6col18Panel, row6col19Panel, row6col20Panel, row6col21Panel, row6col22Panel, row6col23Panel
            };

            for (int i = 0; i < bitsPanels.Length; i++)
            {
                Panel bitsPanel = bitsPanels[i];
                // The Tag keeps the cell's index on the panel itself, so code that receives only
                // the Panel can find its bit.
                bitsPanel.Tag = i;
                // Tooltip text is built once per SetData, from controlData and the cell index, so
                // it does not follow later bit changes.
                toolTip.SetToolTip(bitsPanel, Helper.GetBitPanelToolTipText(controlData, i));
            }
        }

        private void InitDaysButtons()
        {
            // The button for row i shows week[i]. That array must hold at least seven entries, or
            // the loop throws IndexOutOfRangeException.
            DayOfWeek[] week = Helper.GetLocalWeek(controlData);
            for (int i = 0; i < weekButtons.Length; i++)
            {
                Button button = weekButtons[i];
                DayOfWeek day = week[i];
                button.Tag = day;
                // The DayOfWeek value is used as the index into DayOfWeekNames (Sunday = 0 up to
                // Saturday = 6), so that list needs seven names in that order.
                int index = (int)day;
                button.Text = controlData.DayOfWeekNames[index];
            }
        }

        internal ControlData GetData()
        {
            // The result is built on a fresh copy, so repeated GetData calls do not change the
            // stored controlData.
            ControlData newData = ControlData.GetCopy(controlData);

            // 21 bytes hold exactly 168 bits. BitArray.CopyTo packs bit i into byte i / 8 at
            // position i % 8, the reverse of the load in InitStructures. If localBits held more
            // than 168 bits, CopyTo would throw ArgumentException.
            byte[] bytes = new byte[21];
            localBits.CopyTo(bytes, 0);

            // The packed bytes and the stored controlData (not newData) are passed to Helper, and
            // its result becomes UtcHoursBytes on the returned copy.
            newData.UtcHoursBytes = Helper.GetUTCHoursBytes(controlData, bytes);

            return newData;
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose, not during finalization.
            // base.Dispose then releases the child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
