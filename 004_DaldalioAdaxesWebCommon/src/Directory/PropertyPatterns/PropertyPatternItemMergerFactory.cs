using System;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
	///<summary>Represents Adaxes property pattern item merger factory.</summary>
	public class PropertyPatternItemMergerFactory : IPropertyPatternItemMergerFactory
	{
		///<summary>Initializes a new instance of the <see cref="PropertyPatternItemMergerFactory"/> class.</summary>
		///<param name="propertyPatternMergerCreator">Regular property pattern item merger creator.</param>
		///<exception cref="System.ArgumentNullException">The <paramref name="propertyPatternMergerCreator" /> is null.</exception>
		public PropertyPatternItemMergerFactory(Func<IAdmPropertyPatternItemInfo, string, bool, PropertyPatternItemMerger> propertyPatternMergerCreator)
		{
			if (propertyPatternMergerCreator == null)
			{
				throw new ArgumentNullException("propertyPatternMergerCreator");
			}
			this.propertyPatternMergerCreator = propertyPatternMergerCreator;
		}

		///<summary>Creates a new instance of the property pattern item merger.</summary>
		///<param name="item">The property pattern info holder object.</param>
		///<param name="propertyPatternDisplayName">The property pattern display name.</param>
		///<param name="creatingNewObject">Indicates whether property pattern items are merged for new object or for editing.</param>
		///<param name="objectType">Referenced object class name.</param>
		///<returns>Property pattern item merger object.</returns>
		public IPropertyPatternItemMerger Create(IAdmPropertyPatternItemInfo item, string propertyPatternDisplayName, bool creatingNewObject, string objectType)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(propertyPatternDisplayName, "propertyPatternDisplayName");


			//Determine the type of the property pattern item
			IAdmMailboxStoragePropertyPatternItemInfo mailboxStorageItem = item as IAdmMailboxStoragePropertyPatternItemInfo;
			if (mailboxStorageItem != null)
			{
				return new MailboxStoragePropertyPatternItemMerger(mailboxStorageItem, propertyPatternDisplayName);
			}

			PropertyPatternItemMerger result = propertyPatternMergerCreator(item, propertyPatternDisplayName, creatingNewObject);
			// Set after construction, because the creator delegate takes no object type.
			result.ObjectType = objectType;
			return result;
		}


		private Func<IAdmPropertyPatternItemInfo, string, bool, PropertyPatternItemMerger> propertyPatternMergerCreator;
	}
}
