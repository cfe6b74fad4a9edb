/*
 * Header for objects with Exchange tasks. A single call passes one visibility flag per Exchange
 * button, so all six are decided together in one step.
 */
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public interface IExchangeTasksEnableObjectHeader : IDirectoryObjectHeader
	{
        void DisplayExchangeTasksButton(
            bool createMailboxVisible, 
            bool deleteMailboxVisible, 
            bool mailEnableVisible, 
            bool groupMailEnableVisible,
            bool mailDisableVisible,
            bool removeExchangeAttributesVisible);
	}
}
