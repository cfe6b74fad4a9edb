/*
 * Renders an Exchange mail parameters view for a directory object as read-only tables of property
 * rows, with an optional Edit button. Callers pass parameters to DisplayParameters, which hands
 * them to the derived class's LoadParameters. If that throws, every child control is replaced by
 * one error panel that shows the exception message. The nested table and row types build the
 * layout: a table adds a property row, then optionally an error row and a separator row, and the
 * property row keeps references to both so that showing or hiding it also shows or hides them.
 * EditLinkVisible and the print-view handling in OnPreRender both use buttonPanel, which only
 * AddEditButton creates, so a derived viewer has to call AddEditButton before either is used.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
   using System;
   using System.Text;
   using System.Web.UI;
   using System.Web.UI.WebControls;
   using Daldalio.Adaxes.Interop.Adsi;
   using Daldalio.Adaxes.Interop.Adsi.Exchange;
   using Daldalio.Adaxes.Web.Common;
   using Daldalio.Adaxes.Web.Common.Controls;
   using Daldalio.Adaxes.Web.Configuration;
   using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
   using Daldalio.Adaxes.Web.UI.Common.Controls;
   using Daldalio.Adaxes.Web.Utils;

   using global::Resources;
   using Daldalio.Adaxes.Web.Configuration.Exchange;
   using Button = Daldalio.Adaxes.Web.UI.Common.Controls.Button;
   using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
   using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
   using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
   using TableRow = System.Web.UI.WebControls.TableRow;
   using TableCell = System.Web.UI.WebControls.TableCell;
   using Image = System.Web.UI.WebControls.Image;


   /// <summary>
   /// Represents the base functionality for all Exchange Server object parameters viewers.
   /// </summary>
   public abstract class ExchangeParametersViewer : ViewPanel, IExchangeParametersViewer
   {
      #region Constants

      /// <summary>
      /// Added to the outer panel's CSS class list by BuildCssClass, next to whatever classes the
      /// base panel contributes.
      /// </summary>
      private const string DefaultCssClass = "exPropertyViewer";
      /// <summary>
      /// Appended to every ExchangePropertiesTable by that table's own BuildCssClass override.
      /// </summary>
      private const string PropertyTableCssClass = "exPropertyViewer-propTbl";
      /// <summary>
      /// Appended to every ExchangePropertyRow, and to every row type derived from it, by the row's
      /// BuildCssClass override.
      /// </summary>
      private const string PropertyRowCssClass = "exPropertyViewer-propRow";
      /// <summary>
      /// The CSS class of the property set panel. The CSS class is <c>exPropertyViewer-propertySetPanel</c>.
      /// </summary>
      protected const string PropertySetPanelCssClass = "exPropertyViewer-propertySetPanel";
      /// <summary>
      /// The CSS class of the long title property row. The CSS class is <c>exPropertyViewer-longTitlePropRow</c>.
      /// </summary>
      protected const string LongTilePropertyRowCssClass = "exPropertyViewer-longTitlePropRow";
      /// <summary>
      /// The CSS class of separator row. The CSS class is <c>exPropertyViewer-sepRow</c>.
      /// </summary>
      protected const string SeparatorRowCssClass = "exPropertyViewer-sepRow";
      /// <summary>
      /// Given to the third cell that CreatePropertyViewRow adds when it is asked for a
      /// three-column row.
      /// </summary>
      private const string EmptyCellCssClass = "exPropertyViewer-emptyCell";

      /// <summary>
      /// Used by DisabledParameterPanel for its CSS class.
      /// </summary>
      private const string DisabledParameterPanelCssClass = "exPropertyViewer-disabledParamPnl";
      /// <summary>
      /// Applied to the panel that AddEditButton creates around the Edit button.
      /// </summary>
      private const string PropertiesButtonsPanelCssClass = "exPropertyViewer-buttonPanel";
      /// <summary>
      /// The CSS class of the Exchange property viewer panel.
      /// </summary>
      protected const string ExPropertyViewPanelCssClass = "exPropertyViewer-propertyPanel";
      /// <summary>
      /// The CSS class of the Exchange property viewer trigger panel.
      /// </summary>
      protected const string TriggerPanelCssClass = "exPropertyViewer-triggerPnl";
      /// <summary>
      /// The width of the big icon.
      /// </summary>
      protected const int IconWidthBig = 24;
      /// <summary>
      /// The width of the small icon.
      /// </summary>
      protected const int IconWidthSmall = 16;
      
      /// <summary>
      /// The key of the event fired when a user clicks the edit link.
      /// </summary>
      protected static readonly object EditLinkClickedKey = new object();

      #endregion


      #region Private fields

      /// <summary>
      /// Backing field for TargetObject; it holds whatever the caller assigns, including null.
      /// </summary>
      private BoundDirectoryObjectInfo targetObject;
      /// <summary>
      /// Backing field for ConfigurationElement; it holds whatever the caller assigns, including
      /// null.
      /// </summary>
      private ExchangePropertiesElement configurationElement;
      /// <summary>
      /// Created only by AddEditButton. EditLinkVisible and the print-view branch of OnPreRender
      /// read it directly, so it must exist before they run.
      /// </summary>
      private Panel buttonPanel;
      /// <summary>
      /// The Edit button inside buttonPanel. Its Click handler is wired to LinkClick, which raises
      /// EditLinkClicked.
      /// </summary>
      private Button editButton;
      /// <summary>
      /// Read once in OnPreRender, so its value at that stage of the page cycle decides whether the
      /// button panel is rendered.
      /// </summary>
      private bool printView;

      #endregion


      #region Public members

      /// <summary>
      /// Occurs when the user clicks on the Edit link.
      /// </summary>
      public virtual event EventHandler EditLinkClicked
      {
         // Handlers are kept in the control's shared Events list under the static
         // EditLinkClickedKey, so no per-instance delegate field is needed. OnEditLinkClicked
         // looks them up under the same key.
         add
         {
            // Adding the same handler twice means it is called twice when the event fires.
            Events.AddHandler(EditLinkClickedKey, value);
         }
         remove
         {
            Events.RemoveHandler(EditLinkClickedKey, value);
         }
      }

      /// <summary>
      /// Displays parameters of the specified object on Exchange property viewer.
      /// </summary>
      /// <param name="parameters">An object with parameters to be displayed.</param>
      public void DisplayParameters(IAdmExchangeMailParameters parameters)
      {
         // Any exception thrown while the derived class loads parameters is caught here and shown
         // to the user; none reaches the page.
         try
         {
            LoadParameters(parameters);
         }
         catch (Exception ex)
         {
            // Only the exception's Message text is displayed. ShowErrorMessage first removes every
            // control already built, including the button panel and any rows added before the
            // failure.
            ShowErrorMessage(ex.Message);
         }
      }

      /// <summary>
      /// Gets or sets target object reference.
      /// </summary>
      /// <value>An instance of the <see cref="BoundDirectoryObjectInfo"/> class.</value>
      public BoundDirectoryObjectInfo TargetObject
      {
         get
         {
            return targetObject;
         }
         set
         {
            // No validation is done, so null is stored as given.
            targetObject = value;
         }
      }

      /// <summary>
      /// Gets or sets the configuration settings that the Exchange property viewer will use to display the object.
      /// </summary>
      /// <value>The configuration settings.</value>
      public ExchangePropertiesElement ConfigurationElement
      {
         get
         {
            return configurationElement;
         }
         set
         {
            // No validation is done, so null is stored as given.
            configurationElement = value;
         }
      }

      /// <summary>
      /// Gets or sets the value indicating whether the edit link in the Exchange property viewer is displayed.
      /// </summary>
      /// <value>
      /// <c>true</c> if link to the Change Mail Settings wizard is visible; otherwise, <c>false</c> - there is no edit link.
      /// </value>
      public virtual bool EditLinkVisible
      {
         get
         {
            // Child controls are created first so that buttonPanel exists, assuming the derived
            // class called AddEditButton while creating them.
            EnsureChildControls();
            return this.buttonPanel.Visible;
         }
         set
         {
            EnsureChildControls();
            // Hiding the panel also hides the Edit button, because the button is the panel's
            // child. OnPreRender overrides this to false when PrintView is set.
            this.buttonPanel.Visible = value;
         }
      }

      #endregion


      #region Overridden members

      #region BuildCssClass

      /// <summary>
      /// Building the CSS class.
      /// </summary>
      /// <param name="cssClassBuilder">The <see cref="StringBuilder"/> building the CSS class.</param>
      protected override void BuildCssClass(StringBuilder cssClassBuilder)
      {
         // A null builder is rejected before the base class can touch it.
         if (cssClassBuilder == null)
            throw new ArgumentNullException("cssClassBuilder");

         // The base classes are added first and the viewer class after them, so the viewer class
         // comes last in the rendered class attribute.
         base.BuildCssClass(cssClassBuilder);
         HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
      }

      #endregion

      #region OnPreRender

      /// <summary>
      /// Hiding the button panel when print view is active.
      /// </summary>
      /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
      protected override void OnPreRender(EventArgs e)
      {
         // The print view takes precedence over EditLinkVisible. Even with EditLinkVisible set to
         // true, the Edit button is not rendered for printing.
         if (this.PrintView)
            buttonPanel.Visible = false;

         // The base PreRender runs after the visibility change, so handlers of the PreRender event
         // already see the panel hidden.
         base.OnPreRender(e);

      }
      #endregion

      #endregion

      #region Construction

      /// <summary>
      /// Initializes a new instance of the <see cref="ExchangeParametersViewer"/> class.
      /// </summary>
      protected ExchangeParametersViewer()
      {
      }

      #endregion

      #region Protected members

      #region Properties

      /// <summary>
      /// Gets or sets the value indicating whether print preview is active.
      /// </summary>
      public bool PrintView
      {
         get
         {
            return printView;
         }
         set
         {
            printView = value;
         }
      }

      #endregion

      #region Methods

      /// <summary>
      /// Adds the edit button to the Exchange property viewer.
      /// </summary>
      protected void AddEditButton()
      {
         // The panel is added to Controls before any other setup, so its position among the
         // viewer's children depends on when the derived class calls this method.
         buttonPanel = new Panel();
         Controls.Add(buttonPanel);
         buttonPanel.CssClass = PropertiesButtonsPanelCssClass;

         editButton = new Button();
         buttonPanel.Controls.Add(editButton);

         // The caption comes from the shared string resources, so it follows the current UI
         // culture.
         editButton.Text = Strings.Edit;
         editButton.CssClass = "button";
         // A click goes from LinkClick to OnEditLinkClicked and then to the EditLinkClicked
         // subscribers.
         editButton.Click += LinkClick;
         // Never validate the button click.
         editButton.CausesValidation = false;
         // DisableOnSubmit is a setting of the project's own Button control.
         editButton.DisableOnSubmit = true;
         // With UseSubmitBehavior false, ASP.NET renders the button so that it posts back through
         // its client-side postback script instead of the browser's native form submit.
         editButton.UseSubmitBehavior = false;
      }

      /// <summary>
      /// Adds title labels.
      /// </summary>
      /// <param name="panel">The panel to add title to.</param>
      /// <param name="title">The title text.</param>
      protected static void AddTitle(Panel panel, string title)
      {
         // Builds a wrapper panel with the class titlePanel that holds one Label containing the
         // title text, and appends it to the given panel.
         Panel titlePanel = new Panel();
         panel.Controls.Add(titlePanel);
         titlePanel.CssClass = "titlePanel";

         Label label = new Label();
         titlePanel.Controls.Add(label);
         // The text is assigned after the label is added to the tree, so the label's state follows
         // the normal tracking of its parent.
         label.Text = title;
      }

      /// <summary>
      /// Creates a new <see cref="TitlePanel"/> instance.
      /// </summary>
      /// <param name="title">The title to display on the panel.</param>
      /// <param name="separator">if set to <c>true</c> the panel will be marked as separator (inverted).</param>
      /// <returns>The created <see cref="TitlePanel"/> instance.</returns>
      protected static TitlePanel CreateTitlePanel(string title, bool separator)
      {
         // Returns the panel without attaching it to anything; the caller decides where it goes.
         TitlePanel panel = new TitlePanel();
         if (separator)

            panel.CssClass += "separatorTitle";
         panel.Title = title;
         return panel;
      }

      /// <summary>
      /// Creates a new <see cref="PropertyViewTableRow"/> with specified name and value.
      /// </summary>
      /// <param name="propertyName">The property name.</param>
      /// <param name="valueControl">A control displaying property value.</param>
      /// <param name="addEmptyCell">if set to <c>true</c> - <see cref="PropertyViewTableRow"/> will have three columns.
      ///  Otherwise - two columns.</param>
      /// <returns>The created <see cref="PropertyViewTableRow"/>.</returns>
      protected static ExchangePropertyRow CreatePropertyViewRow(string propertyName, Control valueControl, bool addEmptyCell)
      {
         // A LiteralControl writes its text to the output as-is, so the property name is emitted
         // exactly as passed in.
         return CreatePropertyViewRow(new LiteralControl(propertyName), valueControl, addEmptyCell);
      }

      /// <summary>
      /// Creates a new <see cref="PropertyViewTableRow"/> with specified name and value.
      /// </summary>
      /// <param name="propertyNameControl">A control displaying property name.</param>
      /// <param name="valueControl">A control displaying property value.</param>
      /// <param name="addEmptyCell">if set to <c>true</c> - <see cref="PropertyViewTableRow"/> will have three columns.
      ///  Otherwise - two columns.</param>
      /// <returns>The created <see cref="PropertyViewTableRow"/>.</returns>
      protected static ExchangePropertyRow CreatePropertyViewRow(Control propertyNameControl, Control valueControl, bool addEmptyCell)
      {
         // The new row starts out with its name and value cells, which are filled in below.
         ExchangePropertyRow row = new ExchangePropertyRow();

         // The name control always goes into the first cell.
         row.PropertyNameCell.Controls.Add(propertyNameControl);
         // A null value control leaves the value cell empty instead of failing, so a caller can
         // fill it later, for example through a derived row's own child controls.
         if (valueControl != null)
            row.PropertyValueCell.Controls.Add(valueControl);

         // Controls the column count. For example, with addEmptyCell set to true the row gets
         // name, value and an empty cell, three cells in all. Separator rows and error rows that
         // are added for it later read this count to span the full width.
         if (addEmptyCell)
         {
            TableCell emptyCell = new TableCell();
            row.Cells.Add(emptyCell);
            emptyCell.CssClass = EmptyCellCssClass;
         }

         return row;
      }

      /// <summary>
      /// Creates a new instance of the <see cref="TableRow"/> class which can be used as separator
      /// row in the Exchange property viewer.
      /// </summary>
      /// <param name="columnsCount"> The count of the table columns.</param>
      /// <returns>The created instance of the <see cref="TableRow"/> class.</returns>
      protected static TableRow CreateSeparatorRow(int columnsCount)
      {
         // The row is not added to any table here; AddSeparatorRow in the nested table does that.
         TableRow separatorRow = new TableRow();
         TableCell separatorCell = new TableCell();
         // A single cell spans the full width. For example, a columnsCount of 3 gives one cell
         // with ColumnSpan 3 that lines up under a three-cell property row.
         separatorCell.ColumnSpan = columnsCount;
         separatorRow.Cells.Add(separatorCell);
         separatorRow.CssClass = SeparatorRowCssClass;
         return separatorRow;
      }

      /// <summary>
      /// Raises the <see cref="EditLinkClicked"/> event.
      /// </summary>
      /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
      protected virtual void OnEditLinkClicked(EventArgs e)
      {
         // Reads the delegate stored under EditLinkClickedKey. The result is null when no handler
         // has been added, so nothing is invoked in that case.
         EventHandler clicked = Events[EditLinkClickedKey] as EventHandler;
         if (clicked != null)
            clicked(this, e);
      }
      #endregion

      #region Private methods

      /// <summary>
      /// Shows the error message.
      /// </summary>
      /// <param name="errorMessage">The error message to show.</param>
      private void ShowErrorMessage(string errorMessage)
      {
         // Every existing child is removed, so any partial output from LoadParameters and the Edit
         // button panel disappear. Only the error panel remains.
         Controls.Clear();

         Panel errorPanel = CreateErrorPanel(errorMessage);
         Controls.Add(errorPanel);
      }

      /// <summary>
      /// Creates the error panel.
      /// </summary>
      /// <param name="errorDescription">The error description.</param>
      /// <returns>An instance of the <see cref="Panel"/> class containing error message.</returns>
      private static Panel CreateErrorPanel(string errorDescription)
      {
         // The panel is created with its message already set and is returned without being
         // attached to anything.
         return new ErrorMessagePanel { ErrorMessage = errorDescription };
      }

      /// <summary>
      /// Occurs when the edit link is clicked.
      /// </summary>
      /// <param name="sender">the source of the event.</param>
      /// <param name="eventArgs">The <see cref="System.EventArgs"/> instance containing the event data.</param>
      private void LinkClick(object sender, EventArgs eventArgs)
      {
         // Passes the button's event arguments on unchanged, so subscribers receive the viewer as
         // sender, not the button.
         OnEditLinkClicked(eventArgs);
      }

      #endregion

      #region IControl Members

      /// <summary>
      /// The explicit IControl events forward to the control's own Init, Load and PreRender events,
      /// so a subscriber attached through the interface gets the same page-cycle notifications as
      /// one attached directly.
      /// </summary>
      event EventHandler IControl.Init
      {
         add
         {
            Init += value;
         }
         remove
         {
            Init -= value;
         }
      }

      event EventHandler IControl.Load
      {
         add
         {
            Load += value;
         }
         remove
         {
            Load -= value;
         }
      }

      event EventHandler IControl.PreRender
      {
         add
         {
            PreRender += value;
         }
         remove
         {
            PreRender -= value;
         }
      }

      #endregion
      #endregion

      #region Nested classes
      /// <summary>
      /// Represents a generic Exchange property viewer table.
      /// </summary>
      protected class ExchangePropertiesTable : Table
      {
         #region Overridden members
         /// <summary>
         /// Builds the CSS class.
         /// </summary>
         /// <param name="cssClassBuilder">The CSS class building.</param>
         protected override void BuildCssClass(StringBuilder cssClassBuilder)
         {
            // Uses the same null check and ordering as the viewer's override: the base classes
            // first, then the table class.
            if (cssClassBuilder == null)
               throw new ArgumentNullException("cssClassBuilder");

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, PropertyTableCssClass);
         }

         /// <summary>
         /// Shows the table only if there are visible rows.
         /// </summary>
         /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
         protected override void OnPreRender(EventArgs e)
         {
            // Runs after the base PreRender, so it sees the visibility of every row as set by this
            // point, including rows hidden through configuration.
            base.OnPreRender(e);
            bool noVisibleRows = true;
            // Checks every row, including separator and error rows. A standalone separator row
            // added with AddSeparatorRow keeps the table visible even when all property rows are
            // hidden.
            foreach (TableRow row in Rows)
            {
               if (row.Visible)
               {
                  noVisibleRows = false;
                  break;
               }
            }
            // For example, with two property rows both hidden, together with their attached
            // separator rows, no row is visible and the table is not rendered at all.
            Visible = !noVisibleRows;
         }
         #endregion

         #region Public methods

         /// <summary>
         /// This overload never adds an error row; only a separator row can be added.
         /// </summary>
         public ExchangePropertyRow AddRow(string propertyName, Control valueControl, bool addEmptyCell, bool addSeparatorRow)
         {
            return AddRow(new LiteralControl(propertyName), valueControl, addEmptyCell, false, addSeparatorRow);
         }

         public ExchangePropertyRow AddRow(string propertyName, Control valueControl, bool addEmptyCell, bool addErrorRow, bool addSeparatorRow)
         {
            return AddRow(new LiteralControl(propertyName), valueControl, addEmptyCell, addErrorRow, addSeparatorRow);
         }

         /// <summary>
         /// Builds the row through CreatePropertyViewRow, then passes it to the AddRow overload
         /// that attaches the optional companion rows.
         /// </summary>
         public ExchangePropertyRow AddRow(Control propertyNameControl, Control valueControl, bool addEmptyCell, bool addErrorRow, bool addSeparatorRow)
         {
            ExchangePropertyRow row = CreatePropertyViewRow(propertyNameControl, valueControl, addEmptyCell);
            // Adds the row and its companions, in that order, before the row is returned to the
            // caller.
            AddRow(row, addErrorRow, addSeparatorRow);

            return row;
         }

         /// <summary>
         /// Adds a row built elsewhere, without an error row.
         /// </summary>
         public void AddRow(ExchangePropertyRow row, bool addSeparatorRow)
         {
            AddRow(row, false, addSeparatorRow);
         }

         public void AddRow(ExchangePropertyRow row, bool addErrorRow, bool addSeparatorRow)
         {
            // The property row is added first, so any error row and separator row added below
            // render directly beneath it, in that order.
            Rows.Add(row);

            // An error row is added right after the property row and linked to it, so that it
            // hides with the row and can receive messages through the row's ErrorMessage setter.
            if (addErrorRow)
            {
               ExchangePropertyErrorRow errorRow = AddErrorRow();
               // Linking the row also makes the error cell span the row's current cell count.
               row.SetErrorRow(errorRow);
            }

            // The separator spans the number of cells the property row has at this moment. Cells
            // added to the row later are not reflected in the separator's span.
            if (addSeparatorRow)
            {
               TableRow separatorRow = AddSeparatorRow(row.Cells.Count);
               row.SetSeparatorRow(separatorRow);
            }
         }

         /// <summary>
         /// Adds a standalone separator that is not linked to any property row, so no property
         /// row's Visible setter controls it.
         /// </summary>
         public TableRow AddSeparatorRow(int columnCount)
         {
            TableRow row = ExchangeParametersViewer.CreateSeparatorRow(columnCount);
            Rows.Add(row);
            return row;
         }

         /// <summary>
         /// The error row starts with no message and is hidden at PreRender while its message stays
         /// empty.
         /// </summary>
         public ExchangePropertyErrorRow AddErrorRow()
         {
            ExchangePropertyErrorRow row = new ExchangePropertyErrorRow();
            Rows.Add(row);

            return row;
         }
         #endregion
      }

      /// <summary>
      /// Represents a generic Exchange property viewer table row.
      /// </summary>
      protected class ExchangePropertyRow : CustomPropertyViewTableRow, IExchangePropertyRow
      {
         #region Constants
         /// <summary>
         /// Set on the name cell once the base class has created the cells.
         /// </summary>
         private const string NameCellCssClass = "exPropertyViewer-propNameCell";
         private const string ValueCellCssClass = "exPropertyViewer-propValCell";
         #endregion

         #region Private field

         /// <summary>
         /// Set through SetSeparatorRow. It stays null when the row was added without a separator.
         /// </summary>
         private TableRow separatorRow;
         /// <summary>
         /// Set through SetErrorRow. It stays null when the row was added without an error row, and
         /// the ErrorMessage setter needs it to be set.
         /// </summary>
         private ExchangePropertyErrorRow errorRow;
         #endregion

         #region Construction

         public ExchangePropertyRow()
         {
         }

         public ExchangePropertyRow(string title)
            : base(title)
         {
         }

         #endregion

         #region IExchangePropertyRow Members

         /// <summary>
         /// Forwards the message to the linked error row, which has to be attached through AddRow
         /// with addErrorRow set to true before this setter is used.
         /// </summary>
         public string ErrorMessage
         {
            set
            {
               EnsureChildControls();
               errorRow.ErrorMessage = value;
            }
         }

         /// <summary>
         /// Changes only the separator's visibility and leaves the property row as it is. Nothing
         /// happens when no separator is attached.
         /// </summary>
         public bool SeparatorVisible
         {
            set
            {
               if (separatorRow != null)
                  separatorRow.Visible = value;
            }
         }

         /// <summary>
         /// Showing or hiding the row also shows or hides the companion rows attached to it, so a
         /// hidden property never leaves an orphan separator or error line.
         /// </summary>
         public override bool Visible
         {
            get
            {
               return base.Visible;
            }
            set
            {
               base.Visible = value;
               if (separatorRow != null)
                  separatorRow.Visible = value;

               // Making the row visible again also makes the error row visible, but the PreRender
               // check hides the error row again if it has no message.
               if (errorRow != null)
                  errorRow.Visible = value;
            }
         }

         #endregion

         #region Child Controls management
         protected override void CreateChildControls()
         {
            base.CreateChildControls();

            // The cell classes are assigned after base.CreateChildControls, because that call is
            // what creates the cells they apply to.
            PropertyNameCellCssClass = NameCellCssClass;
            PropertyValueCellCssClass = ValueCellCssClass;
         }
         #endregion

         #region Overridden methods

         /// <summary>
         /// Adds the shared row class after the base classes, so every derived row type carries it
         /// too.
         /// </summary>
         protected override void BuildCssClass(StringBuilder cssClassBuilder)
         {
            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, PropertyRowCssClass);
         }

         protected override void OnPreRender(EventArgs e)
         {
            // The error-row check runs after the base PreRender, so a message assigned earlier in
            // the page cycle keeps the error row visible.
            base.OnPreRender(e);

            // Hiding the error row if no error recieved.
            if (errorRow != null && String.IsNullOrEmpty(errorRow.ErrorMessage))
               errorRow.Visible = false;
         }

         #endregion

         #region Private methods
         internal void SetSeparatorRow(TableRow separatorRowVal)
         {
            separatorRow = separatorRowVal;
         }

         /// <summary>
         /// Creates this row's own cells before linking, so Cells.Count is correct when it is
         /// copied. For example, a name-and-value row gives the error cell ColumnSpan 2, and a row
         /// with an added empty cell gives 3.
         /// </summary>
         internal void SetErrorRow(ExchangePropertyErrorRow errorRowVal)
         {
            EnsureChildControls();
            errorRow = errorRowVal;
            errorRow.ColumnCount = Cells.Count;
         }

         #endregion

         #region IControl Members

         /// <summary>
         /// Same forwarding of Init, Load and PreRender as in the outer viewer, so each row can be
         /// handled through the interface.
         /// </summary>
         event EventHandler IControl.Init
         {
            add
            {
               Init += value;
            }
            remove
            {
               Init -= value;
            }
         }

         event EventHandler IControl.Load
         {
            add
            {
               Load += value;
            }
            remove
            {
               Load -= value;
            }
         }

         event EventHandler IControl.PreRender
         {
            add
            {
               PreRender += value;
            }
            remove
            {
               PreRender -= value;
            }
         }

         #endregion
      }

      /// <summary>
      /// Represents a generic Exchange property viewer table row for displaying error messages.
      /// </summary>
      protected class ExchangePropertyErrorRow : Daldalio.Adaxes.Web.UI.Common.Controls.TableRow, IExchangePropertyErrorRow
      {
         #region Fields

         /// <summary>
         /// The single cell of this row; its ColumnSpan comes from ColumnCount, which the owning
         /// property row sets.
         /// </summary>
         private TableCell errorCell;
         /// <summary>
         /// Holds the message text. Reading ErrorMessage returns the value from this panel.
         /// </summary>
         private ErrorMessagePanel errorPanel;

         #endregion

         #region Child Controls management

         protected override void CreateChildControls()
         {
            base.CreateChildControls();

            // Only one cell is created, so the row depends on ColumnCount to stretch across the
            // table width.
            errorCell = new TableCell();
            Cells.Add(errorCell);

            errorPanel = new ErrorMessagePanel();
            errorCell.Controls.Add(errorPanel);
         }
         #endregion

         #region IExchangePropertyErrorRow Members

         /// <summary>
         /// Both accessors create the child controls first, so the message can be set or read
         /// before the row is rendered. The owning row reads it at PreRender to decide whether to
         /// hide this row.
         /// </summary>
         public string ErrorMessage
         {
            get
            {
               EnsureChildControls();
               return errorPanel.ErrorMessage;
            }
            set
            {
               EnsureChildControls();
               errorPanel.ErrorMessage = value;
            }
         }

         public int ColumnCount
         {
            set
            {
               EnsureChildControls();
               // For example, a value of 3 makes the single error cell cover all three cells of
               // the property row above it.
               errorCell.ColumnSpan = value;
            }
         }

         #endregion

         #region IControl Members

         event EventHandler IControl.Init
         {
            add
            {
               Init += value;
            }
            remove
            {
               Init -= value;
            }
         }

         event EventHandler IControl.Load
         {
            add
            {
               Load += value;
            }
            remove
            {
               Load -= value;
            }
         }

         event EventHandler IControl.PreRender
         {
            add
            {
               PreRender += value;
            }
            remove
            {
               PreRender -= value;
            }
         }

         #endregion
      }

      /// <summary>
      /// Represents an Exchange property viewer table row which can display a list of icons and links.
      /// </summary>
      protected class ExchangeIconLinkListRow : ExchangePropertyRow, IExchangeIconLinkListRow
      {
         #region Fields
         /// <summary>
         /// The list control that is placed in the value cell. The properties below create the
         /// child controls before using it.
         /// </summary>
         private DirectoryObjectIconLinkList iconLinikList;
         #endregion

         #region Construction

         public ExchangeIconLinkListRow()
         {
         }

         public ExchangeIconLinkListRow(string title)
            : base(title)
         {
         }

         #endregion

         #region IExchangeIconLinkListRow Members

         /// <summary>
         /// Changes only the list inside the value cell; the row and its name cell stay as they
         /// are.
         /// </summary>
         public bool LinkListVisible
         {
            get
            {
               EnsureChildControls();
               return this.iconLinikList.Visible;
            }
            set
            {
               EnsureChildControls();
               this.iconLinikList.Visible = value;
            }
         }

         /// <summary>
         /// Displays correspondent object links in the list control.
         /// </summary>
         /// <param name="directoryObjectReferences">
         /// An array of the <see cref="DirectoryObjectReference"/> structures.
         /// </param>
         public void DisplayItems(DirectoryObjectReference[] directoryObjectReferences)
         {
            // Child controls are created first, so items can be pushed in before the control
            // reaches its own CreateChildControls stage.
            EnsureChildControls();
            iconLinikList.DisplayItems(directoryObjectReferences);
         }
         #endregion

         #region Child Controls Management

         protected override void CreateChildControls()
         {
            base.CreateChildControls();

            // The list is added after the base row has created its cells, so it goes into the
            // value cell that already exists.
            this.iconLinikList = new DirectoryObjectIconLinkList();
            this.PropertyValueCell.Controls.Add(this.iconLinikList);
         }

         /// <summary>
         /// Sets the text the list shows when it has no items to display.
         /// </summary>
         public string EmptyListMesage
         {
            set
            {
               EnsureChildControls();
               this.iconLinikList.EmptyMessage = value;
            }
         }

         #endregion

         #region IControl Members

         event EventHandler IControl.Init
         {
            add
            {
               Init += value;
            }
            remove
            {
               Init -= value;
            }
         }

         event EventHandler IControl.Load
         {
            add
            {
               Load += value;
            }
            remove
            {
               Load -= value;
            }
         }

         event EventHandler IControl.PreRender
         {
            add
            {
               PreRender += value;
            }
            remove
            {
               PreRender -= value;
            }
         }

         #endregion
      }

      /// <summary>
      /// Represents an Exchange property viewer table row which can display boolean property.
      /// </summary>
      protected class ExchangeBooleanPropertyRow : ExchangePropertyRow, IExchangeBooleanPropertyRow
      {
         #region Fields
         /// <summary>
         /// Shows the text assigned through the Name property inside the name cell.
         /// </summary>
         private Label propertyNameLabel;
         /// <summary>
         /// The tick icon that is shown when the boolean value is true.
         /// </summary>
         private Image enabledImage;
         /// <summary>
         /// Shows the text from GetDisabledString when the boolean value is false.
         /// </summary>
         private Label disabledLabel;
         #endregion

         #region IExchangeBooleanPropertyRow Members

         public ExchangeBooleanPropertyRow()
         {
         }

         public ExchangeBooleanPropertyRow(string title)
            : base(title)
         {
         }


         /// <summary>
         /// Both accessors create the child controls first, so the name can be set before the row
         /// is rendered.
         /// </summary>
         public string Name
         {
            get
            {
               EnsureChildControls();
               return propertyNameLabel.Text;
            }
            set
            {
               EnsureChildControls();
               propertyNameLabel.Text = value;
            }
         }

         /// <summary>
         /// Sets boolean parameter value.
         /// </summary>
         public bool Value
         {
            // Exactly one of the two value controls is visible after this is set. For example,
            // true shows the tick image and hides the text, and false does the opposite.
            set
            {
               EnsureChildControls();
               enabledImage.Visible = value;
               disabledLabel.Visible = !value;
            }
         }

         #endregion

         #region Child Controls Management

         protected override void CreateChildControls()
         {
            base.CreateChildControls();

            // The label is added to the name cell next to whatever the base row already put there.
            propertyNameLabel = new Label();
            PropertyNameCell.Controls.Add(propertyNameLabel);

            enabledImage = new Image();
            PropertyValueCell.Controls.Add(enabledImage);
            // Both value controls are placed in the value cell. The image is hidden by default, so
            // a row whose Value was never set shows the disabled text.
            enabledImage.ImageUrl = CommonImages.BuildImageUrl("tick.icon.png");
            enabledImage.Visible = false;

            disabledLabel = new Label();
            PropertyValueCell.Controls.Add(disabledLabel);
            // The text is read once, while the child controls are being created, so an override
            // must be able to supply it at that stage.
            disabledLabel.Text = GetDisabledString();
         }
         #endregion

         /// <summary>
         /// A virtual hook that lets derived rows replace the text shown for a false value; by
         /// default it returns the localized "No" string.
         /// </summary>
         protected virtual string GetDisabledString()
         {
            return ManageDirectoryStrings.No;
         }

         #region IControl Members

         event EventHandler IControl.Init
         {
            add
            {
               Init += value;
            }
            remove
            {
               Init -= value;
            }
         }

         event EventHandler IControl.Load
         {
            add
            {
               Load += value;
            }
            remove
            {
               Load -= value;
            }
         }

         event EventHandler IControl.PreRender
         {
            add
            {
               PreRender += value;
            }
            remove
            {
               PreRender -= value;
            }
         }

         #endregion
      }

      /// <summary>
      /// Represents an Exchange property viewer table row which can display string property.
      /// </summary>
      protected class ExchangeStringPropertyRow : ExchangePropertyRow, IExchangeStringPropertyRow
      {
         #region Fields
         /// <summary>
         /// Protected, so derived rows such as the directory object row can change its visibility
         /// and text.
         /// </summary>
         protected Label propertyValueLabel;
         #endregion

         #region Construction

         public ExchangeStringPropertyRow()
         {

         }

         public ExchangeStringPropertyRow(string title)
            : base(title)
         {
         }

         #endregion

         #region IExchangeStringPropertyRow Members

         /// <summary>
         /// Write-only. The text goes into the value label after the child controls exist.
         /// </summary>
         public string Value
         {
            set
            {
               EnsureChildControls();
               this.propertyValueLabel.Text = value;
            }
         }

         #endregion

         #region Child Controls Management

         protected override void CreateChildControls()
         {
            base.CreateChildControls();

            // Added to the value cell after the base row has created its cells.
            this.propertyValueLabel = new Label();
            PropertyValueCell.Controls.Add(this.propertyValueLabel);
         }
         #endregion

         #region IControl Members

         event EventHandler IControl.Init
         {
            add
            {
               Init += value;
            }
            remove
            {
               Init -= value;
            }
         }

         event EventHandler IControl.Load
         {
            add
            {
               Load += value;
            }
            remove
            {
               Load -= value;
            }
         }

         event EventHandler IControl.PreRender
         {
            add
            {
               PreRender += value;
            }
            remove
            {
               PreRender -= value;
            }
         }

         #endregion
      }

      /// <summary>
      /// Represents an Exchange property viewer table row which can display a directory object property.
      /// </summary>
      protected class ExchangeDirectoryObjectPropertyRow : ExchangeStringPropertyRow, IExchangeDirectoryObjectPropertyRow
      {
         #region Fields
         /// <summary>
         /// Placed in the value cell after the inherited value label, and shown instead of that
         /// label when no object is referenced.
         /// </summary>
         private Label emptyLabel;
         #endregion

         #region Construction
         public ExchangeDirectoryObjectPropertyRow(string title)
            : base(title)
         {
         }
         #endregion

         #region IExchangeDirectoryObjectPropertyRow Members

         /// <summary>
         /// Shows exactly one of the two labels. A reference shows the object's name in the value
         /// label; null shows the empty label with its EmptyMessage text.
         /// </summary>
         public void DisplayDirectoryObject(IAdmObjectReference objectReference)
         {
            EnsureChildControls();
            if (objectReference != null)
            {
               propertyValueLabel.Visible = true;
               emptyLabel.Visible = false;
               // The displayed text is the Name of a DirectoryObjectReference built from the given
               // reference.
               propertyValueLabel.Text = new DirectoryObjectReference(objectReference).Name;
            }
            else
            {
               // The old name text stays in the value label; only its visibility changes here.
               propertyValueLabel.Visible = false;
               emptyLabel.Visible = true;
            }
         }

         /// <summary>
         /// Sets the text of the label that is shown when DisplayDirectoryObject receives null.
         /// </summary>
         public string EmptyMessage
         {
            set
            {
               EnsureChildControls();
               emptyLabel.Text = value;
            }
         }
         #endregion

         #region Child Controls Management

         protected override void CreateChildControls()
         {
            base.CreateChildControls();

            this.emptyLabel = new Label();
            PropertyValueCell.Controls.Add(emptyLabel);
            // The class is set once, when the label is created.
            emptyLabel.CssClass = "defaultValueLabel";
         }
         #endregion

         #region IControl Members

         event EventHandler IControl.Init
         {
            add
            {
               Init += value;
            }
            remove
            {
               Init -= value;
            }
         }

         event EventHandler IControl.Load
         {
            add
            {
               Load += value;
            }
            remove
            {
               Load -= value;
            }
         }

         event EventHandler IControl.PreRender
         {
            add
            {
               PreRender += value;
            }
            remove
            {
               PreRender -= value;
            }
         }

         #endregion
      }

      /// <summary>
      /// Represents a properties viewer for message size restrictions.
      /// </summary>
      protected class MessageSizeRestrictionsViewer : Panel, IMessageSizeRestrictionsViewer
      {
         #region Constants
         /// <summary>
         /// The class added by this viewer's BuildCssClass; it is a separate constant from the
         /// outer viewer's DefaultCssClass.
         /// </summary>
         private const string DefaultCssClass = "messageSizeRestrictionsViewer";
         #endregion

         #region Fieled

         /// <summary>
         /// The sending-size row; it appears first in the table.
         /// </summary>
         private ExchangeStringPropertyRow sendingMsgSizeRow;
         /// <summary>
         /// The receiving-size row, added right after the sending-size row.
         /// </summary>
         private ExchangeStringPropertyRow receivingMsgSizeRow;

         #endregion

         #region Child Controls management

         protected override void CreateChildControls()
         {
            base.CreateChildControls();

            // Uses the outer viewer's table type, so the table hides itself when both rows are
            // hidden.
            ExchangePropertiesTable propertiesTable = new ExchangePropertiesTable();
            this.Controls.Add(propertiesTable);

            // Neither size row gets a separator row, because the second argument is false. A
            // single separator panel after the table is added instead.
            sendingMsgSizeRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.MaximumSendingMessageSize);
            propertiesTable.AddRow(sendingMsgSizeRow, false);

            receivingMsgSizeRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.MaximumReceivingMessageSize);
            propertiesTable.AddRow(receivingMsgSizeRow, false);

            // Adding horizontal separator under the whole table.
            Panel separatorPanel = new Panel();
            // The panel is added after the table, so it renders beneath both rows.
            separatorPanel.CssClass = "separatorPanel";
            this.Controls.Add(separatorPanel);
         }
         #endregion

         /// <summary>
         /// Same null check and class ordering as the other BuildCssClass overrides in this
         /// control.
         /// </summary>
         protected override void BuildCssClass(StringBuilder cssClassBuilder)
         {
            if (cssClassBuilder == null)
               throw new ArgumentNullException("cssClassBuilder");

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
         }

         #region IMessageSizeRestrictionsViewer Members

         /// <summary>
         /// A null restrictions object is rejected before any child control is touched.
         /// </summary>
         void IMessageSizeRestrictionsViewer.DisplayParameters(IAdmExchangeMessageSizeRestrictions messageSizeRestrictions)
         {
            if (messageSizeRestrictions == null)
               throw new ArgumentNullException("messageSizeRestrictions");

            // Child controls are created first, so the rows exist before their visibility is
            // checked.
            EnsureChildControls();

            // Only visible rows are filled, so a property hidden through ReceivingMsgSizeVisible
            // is never read from the restrictions object.
            if (receivingMsgSizeRow.Visible)
            {
               IAdmByteQuantifiedSize maxReceiveSizeVal = messageSizeRestrictions.MaxReceiveSize;
               // A null size is shown as the localized "Unlimited" text. Any other size is shown
               // using its own ToString output.
               if (maxReceiveSizeVal != null)
                  receivingMsgSizeRow.Value = maxReceiveSizeVal.ToString();
               else
                  receivingMsgSizeRow.Value = ManageDirectoryStrings.Unlimited;
            }

            // Same rule for sending: the value is read only when the row is visible, and a null
            // size is shown as "Unlimited".
            if (sendingMsgSizeRow.Visible)
            {
               IAdmByteQuantifiedSize maxSendSizeVal = messageSizeRestrictions.MaxSendSize;
               if (maxSendSizeVal != null)
                  sendingMsgSizeRow.Value = maxSendSizeVal.ToString();
               else
                  sendingMsgSizeRow.Value = ManageDirectoryStrings.Unlimited;
            }
         }

         /// <summary>
         /// Setting this to false also hides the row's companion rows through the row's Visible
         /// override. It should be set before DisplayParameters so the hidden value is skipped.
         /// </summary>
         public bool ReceivingMsgSizeVisible
         {
            get
            {
               EnsureChildControls();
               return receivingMsgSizeRow.Visible;
            }
            set
            {
               EnsureChildControls();
               receivingMsgSizeRow.Visible = value;
            }
         }

         /// <summary>
         /// Same behavior for the sending-size row, which DisplayParameters fills only while it is
         /// visible.
         /// </summary>
         public bool SendingMsgSizeVisible
         {
            get
            {
               EnsureChildControls();
               return sendingMsgSizeRow.Visible;
            }
            set
            {
               EnsureChildControls();
               sendingMsgSizeRow.Visible = value;
            }
         }


         #endregion

         #region IControl Members

         /// <summary>
         /// Forwards the interface events to the panel's own page-cycle events, as the other nested
         /// types do.
         /// </summary>
         event EventHandler IControl.Init
         {
            add
            {
               Init += value;
            }
            remove
            {
               Init -= value;
            }
         }

         event EventHandler IControl.Load
         {
            add
            {
               Load += value;
            }
            remove
            {
               Load -= value;
            }
         }

         event EventHandler IControl.PreRender
         {
            add
            {
               PreRender += value;
            }
            remove
            {
               PreRender -= value;
            }
         }

         #endregion
      }

      /// <summary>
      /// Represents a properties viewer for delivery restrictions.
      /// </summary>
      protected class DeliveryRestrictionsViewer : Panel, IDeliveryRestrictionsViewer
      {
         #region Constants
         /// <summary>
         /// The class added by this viewer's BuildCssClass.
         /// </summary>
         private const string DefaultCssClass = "deliveryRestrictionsViewer";
         #endregion

         #region Fields

         /// <summary>
         /// The "accept messages from" row. Its visibility, set by ConfigVisibility, decides
         /// whether DisplayParameters fills its list.
         /// </summary>
         private ExchangePropertyRow acceptMessageRow;
         /// <summary>
         /// The list of allowed senders, shown in the accept row's value cell.
         /// </summary>
         private DirectoryObjectIconLinkList acceptMessageLinkList;
         private ExchangePropertyRow rejectMessageRow;
         /// <summary>
         /// The list of blocked senders. Its empty text is set once, when it is created.
         /// </summary>
         private DirectoryObjectIconLinkList rejectMessageLinkList;
         #endregion

         #region IDeliveryRestrictionsViewer Members

         /// <summary>
         /// Copies the two enabled flags from the configuration element onto the row visibilities.
         /// It should run before DisplayParameters, which skips hidden rows.
         /// </summary>
         void IDeliveryRestrictionsViewer.ConfigVisibility(ExchangePropertyDeliveryManagementElement deliveryManagementElement)
         {
            EnsureChildControls();

            // Hiding a row this way also hides its separator, because both rows were added with
            // separators.
            this.acceptMessageRow.Visible = deliveryManagementElement.AcceptMessagesFromEnabled;
            this.rejectMessageRow.Visible = deliveryManagementElement.RejectMessagesFromEnabled;
        }

         /// <summary>
         /// A null restrictions object is rejected before any child control is touched.
         /// </summary>
         void IDeliveryRestrictionsViewer.DisplayParameters(IAdmExchangeMessageDeliveryRestrictions deliveryRestrictions)
         {
            if (deliveryRestrictions == null)
               throw new ArgumentNullException("deliveryRestrictions");

            EnsureChildControls();

            // Senders are loaded only for a visible row, so a row disabled through configuration
            // causes no reads of the sender list.
            if (this.acceptMessageRow.Visible)
            {
               DirectoryObjectReference[] senders = DirectoryObjectReference.GetDirectoryObjectReferences(deliveryRestrictions.AcceptMessagesOnlyFrom);
               // An empty sender list is not passed to the list control. Instead the empty text
               // shows the effective rule: when sender authentication is required it is the "only
               // senders inside my organization" text, otherwise the "all senders" text.
               if (senders.Length > 0)
                  acceptMessageLinkList.DisplayItems(senders);
               else
                  acceptMessageLinkList.EmptyMessage =
                     deliveryRestrictions.RequireSenderAuthentication ?
                        ManageDirectoryStrings.OnlySendersInsideMyOrganization
                        : ManageDirectoryStrings.AllSenders;
            }

            if (this.rejectMessageRow.Visible)
            {
               DirectoryObjectReference[] senders = DirectoryObjectReference.GetDirectoryObjectReferences(deliveryRestrictions.RejectMessagesFrom);
               // The reject list is always passed to the list control, even when it is empty. In
               // that case the list presumably falls back to the NoSenders text set during
               // creation.
               rejectMessageLinkList.DisplayItems(senders);
            }
         }
         #endregion

         #region Child Controls management

         protected override void CreateChildControls()
         {
            base.CreateChildControls();

            ExchangePropertiesTable propertiesTable = new ExchangePropertiesTable();
            this.Controls.Add(propertiesTable);

            // Accepted messages row.
            acceptMessageRow = new ExchangePropertyRow(ManageDirectoryStrings.AcceptMessagesFrom);
            // Passing true adds a separator row that is linked to the accept row, so the separator
            // hides together with it.
            propertiesTable.AddRow(acceptMessageRow, true);

            // Adding a list of senders.
            acceptMessageLinkList = new DirectoryObjectIconLinkList();
            // The list goes into the row's existing value cell; the row was built with the
            // constructor that takes a title.
            acceptMessageRow.PropertyValueCell.Controls.Add(acceptMessageLinkList);

            // Rejected messages row.
            rejectMessageRow = new ExchangePropertyRow(ManageDirectoryStrings.RejectMessagesFrom);
            propertiesTable.AddRow(rejectMessageRow, true);

            // Adding a list of senders.
            rejectMessageLinkList = new DirectoryObjectIconLinkList();
            rejectMessageRow.PropertyValueCell.Controls.Add(rejectMessageLinkList);
            // The fallback text for the reject list is fixed here, unlike the accept list, whose
            // empty text depends on the restrictions loaded.
            rejectMessageLinkList.EmptyMessage = ManageDirectoryStrings.NoSenders;
         }
         #endregion

         protected override void BuildCssClass(StringBuilder cssClassBuilder)
         {
            if (cssClassBuilder == null)
               throw new ArgumentNullException("cssClassBuilder");

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
         }

         /// <summary>
         /// The first visible row is marked before the base PreRender runs, so the CSS class is in
         /// place when the rows render.
         /// </summary>
         protected override void OnPreRender(EventArgs e)
         {
            // Marking the uppermost visible row.
            MarkFirstRow();
            base.OnPreRender(e);
         }

         /// <summary>
         /// Assigns the class firstRow to the uppermost visible row: the accept row when it is
         /// visible, otherwise the reject row. Nothing is marked when both are hidden. The
         /// assignment replaces the row's CssClass property instead of adding to it.
         /// </summary>
         private void MarkFirstRow()
         {
            if (this.acceptMessageRow.Visible)
            {
               this.acceptMessageRow.CssClass = "firstRow";
            }
            else if (this.rejectMessageRow.Visible)
            {
               this.rejectMessageRow.CssClass = "firstRow";
            }
         }

         #region IControl Members

         event EventHandler IControl.Init
         {
            add
            {
               Init += value;
            }
            remove
            {
               Init -= value;
            }
         }

         event EventHandler IControl.Load
         {
            add
            {
               Load += value;
            }
            remove
            {
               Load -= value;
            }
         }

         event EventHandler IControl.PreRender
         {
            add
            {
               PreRender += value;
            }
            remove
            {
               PreRender -= value;
            }
         }

         #endregion
      }

      /// <summary>
      /// Represents an Exchange property viewer panel displayed when parameters is not
      /// applied to the Active Directory object.
      /// </summary>
      protected class DisabledParameterPanel : Panel
      {
         #region Fields
         private Label messageLabel;
         #endregion

         #region Overridden members

         /// <summary>
         /// Adds the disabled-panel class after the base classes, after checking that the builder
         /// is not null.
         /// </summary>
         protected override void BuildCssClass(StringBuilder cssClassBuilder)
         {
            if (cssClassBuilder == null)
               throw new ArgumentNullException("cssClassBuilder");

            base.BuildCssClass(cssClassBuilder);
            cssClassBuilder.Append(DisabledParameterPanelCssClass);
         }
         #endregion

         #region Child Controls Management

         /// <summary>
         /// Builds only the message label; the Message property creates the child controls before
         /// reading or writing its text.
         /// </summary>
         protected override void CreateChildControls()
         {
            this.messageLabel = new Label();
            Controls.Add(messageLabel);
         }

         /// <summary>
         /// Both accessors create the child controls first, so the message can be set at any point
         /// before the panel is rendered.
         /// </summary>
         public string Message
         {
            get
            {
               EnsureChildControls();
               return messageLabel.Text;
            }
            set
            {
               EnsureChildControls();
               messageLabel.Text = value;
            }
         }
         #endregion
      }

      #endregion

      #region Abstract methods

      /// <summary>
      /// Loads the specified parameters.
      /// </summary>
      /// <param name="parameters">The mail parameters to display.</param>
      protected abstract void LoadParameters(IAdmExchangeMailParameters parameters);
      #endregion
   }
}
