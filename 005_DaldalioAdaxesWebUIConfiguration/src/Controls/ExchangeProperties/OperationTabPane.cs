/*
 * Connects the "exchangeTasks" web interface operation to a tree of Exchange properties. CanEdit
 * picks which operations this pane handles. SetData ensures the operation has an Exchange task
 * parameters object, loads its property bag into the control and subscribes OnChanged to every
 * check box and tree view in the pane. GetDataFromControl writes the control's state back into
 * that same bag. IsValid and ShowError read the control into a scratch bag, so checking validity
 * never changes the operation's settings.
 */
using System.Linq;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Utils;
using System;
using System.Windows.Forms;
using Strings = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties
{
    internal partial class OperationTabPane : BaseOperationTabPane
    {
        /// <summary>
        /// Makes the operation name match regardless of case, so "ExchangeTasks" and
        /// "EXCHANGETASKS" both match "exchangeTasks".
        /// </summary>
        const StringComparison cmp = StringComparison.OrdinalIgnoreCase;

        public OperationTabPane()
        {
            InitializeComponent();
        }

        #region BaseOperationTabPane members

        /// <summary>
        /// Determines whether the operation type may be edited.
        /// </summary>
        /// <param name="operation">An operation object.</param>
        public override bool CanEdit(WebInterfaceOperationSettings operation)
        {
            // A null operation is never editable here, so null gives false before its Name is
            // read.
            if (operation == null)
            {
                return false;
            }

            if ("exchangeTasks".Equals(operation.Name, cmp))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Sets the data to the control.
        /// </summary>
        /// <param name="operation">An operation object.</param>
        public override void SetData(WebInterfaceOperationSettings operation)
        {
            if (operation == null)
            {
                return;
            }

            if (operation.Parameters == null)
            {
                return;
            }

            // When parameters exist but have no backing configuration element, a new element is
            // attached to the operation's configuration element first. The new settings object
            // then points at that same element, and only after that is Load called, so the
            // settings and the configuration share one object.
            if (operation.Parameters.ConfigurationObject == null)
            {
                var configurationElement = (DirectoryGridViewOperationElement)operation.ConfigurationObject;

                configurationElement.Parameters = new ExchangeTaskOperationParametersElement();
                operation.Parameters = new WebInterfaceExchangeTaskOperationParametersSettings(operation.ConfigurationType);
                operation.Parameters.ConfigurationObject = configurationElement.Parameters;

                operation.Parameters.Load();
            }

            var parameters = (WebInterfaceExchangeTaskOperationParametersSettings)operation.Parameters;
            // The whole WinPropTree.All subset is shown, and the control is bound to the
            // parameters' own bag.
            exchangePropertiesControl.SetData(new ControlData {
                Bag = parameters.ExchangeProperties.Bag,
                Subset = Web.Configuration.Exchange.WinPropTree.All,
            });

            // wiring filters events
            this.FilterControls<CheckBox>().Do(c => c.CheckedChanged += OnChanged);
            // OnChanged is attached to all CheckBox and TreeViewEx controls found in the pane, so
            // changes to either kind reach the base pane.
            this.FilterControls<TreeViewEx>().Do(c => c.NodeStateChanged += OnChanged);
        }
        /// <summary>
        /// Gets the data from the control.
        /// </summary>
        /// <param name="operation">An operation object.</param>
        public override void  GetDataFromControl(WebInterfaceOperationSettings operation)
        {
            if (operation == null)
            {
                return;
            }

            if (operation.Parameters == null)
            {
                return;
            }

            // Parameters of any other type are left alone, and the method returns without writing
            // anything.
            var parameters = operation.Parameters as WebInterfaceExchangeTaskOperationParametersSettings;

            if (parameters == null)
            {
                return;
            }

            exchangePropertiesControl.GetData(new ControlData {
                Bag = parameters.ExchangeProperties.Bag,
                Subset = Web.Configuration.Exchange.WinPropTree.All,
            });
        }
        /// <summary>
        /// Determines whether the data in the control is valid.
        /// </summary>
        public override bool IsValid()
        {
            // A new, empty bag receives the control's state, so the operation's stored properties
            // are not touched during validation.
            var bag = new ExchangePropertiesElement();
            var tree = Web.Configuration.Exchange.WinPropTree.All;
            exchangePropertiesControl.GetData(new ControlData {
                Bag = bag,
                Subset = Web.Configuration.Exchange.WinPropTree.All,
            });

            // True as soon as any property enumerated from the tree reads true from the scratch
            // bag. For example, with nothing checked every Get returns false and the result is
            // false.
            return BNode.EnumerateProps(tree).Any(p => p.Get(bag));
        }
        /// <summary>
        /// Shows the error message.
        /// </summary>
        public override void ShowError()
        {
            // IsValid reads the control again here, and the error balloon appears only when no
            // property is selected.
            if (IsValid())
            {
                return;
            }

            BalloonHelper.Show(
                toolTip, exchangePropertiesControl,
                ToolTipIcon.Error,
                Strings.ExchangePropertiesMessageTitle_NoPropertiesSelected,
                Strings.ExchangePropertiesMessageText_SpecifyAvailableProperties);
        }

        #endregion
    }
}
