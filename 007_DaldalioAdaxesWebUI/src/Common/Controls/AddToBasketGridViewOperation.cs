using Resources;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Represents an "Add to Basket" grid view operation.
    /// </summary>
    public class AddToBasketGridViewOperation : LinkGridViewOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddToBasketGridViewOperation"/>
        /// class.
        /// </summary>
        public AddToBasketGridViewOperation()
            : base()
        {
            Title = Strings.AddToBasket;
        }

        /// <summary>
        /// Called by default implementation of the
        /// <see cref="Execute"/> method to create an instance
        /// of a class that implements logic of operation execution.
        /// </summary>
        /// <returns>A newly-created instance of a class that
        /// implements logic of operation execution.</returns>
        protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
        {
            return new AddToBasketOperationExecutor();
        }

        public override void UpdateVisibility()
        {
            base.UpdateVisibility();

            // Hidden whenever the basket feature is turned off in the web interface configuration,
            // whatever visibility the base class decided.
            if (!WebInterfaceSection.ReadOnlyInstance.BasketComponent.Enabled)
                Visible = false;
        }
    }
}
