/*
 * Keeps a view's sections in order as a list and exposes them for counting, indexed access,
 * adding, removing and enumeration. Create maps a SectionType to a new instance of its concrete
 * section class. For XML, ToHolders wraps each section in a holder and RestoreFromHolders rebuilds
 * the list from holders. AddChildContainers reports every section as a child container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	public class DirectoryObjectViewSectionCollection : ConfigurationSettingsContainer,
														IEnumerable
	{
		private const int BadParameterErrorCode = unchecked((int)0x80005008);

		public int Count => container.Count;

		public void Add(DirectoryObjectViewSection itemArg)
		{
			if (itemArg == null)
				throw new ArgumentNullException(nameof(itemArg));

			container.Add(itemArg);
		}

		public void Clear()
		{
			container.Clear();
		}

		/// <summary>
		/// An out-of-range index, including any index on an empty collection, throws a COM
		/// exception built from BadParameterErrorCode instead of the list's own exception.
		/// </summary>
		public DirectoryObjectViewSection GetItem(int indexArg)
		{
			if (indexArg < 0 || indexArg >= container.Count)
				throw new ComExceptionBuilder(BadParameterErrorCode, null).CreateException();

			return container[indexArg];
		}

		public void Remove(int index)
		{
			if (index < 0 || index >= container.Count)
				throw new ComExceptionBuilder(BadParameterErrorCode, null).CreateException();

			container.RemoveAt(index);
		}

		public static DirectoryObjectViewSection Create(SectionType sectionTypeArg)
		{
			// Each handled type maps to one section class. Any other value, including an undefined
			// enum value, throws ArgumentOutOfRangeException.
			switch (sectionTypeArg)
			{
				case SectionType.Properties: return new DirectoryPropertiesSection();
				case SectionType.AdditionalProperties: return new AdditionalPropertiesSection();
				case SectionType.MemberOf: return new MemberOfSection();
				case SectionType.Members: return new MembersSection();
				case SectionType.ExchangeProperties: return new ExchangePropertiesSection();
				case SectionType.M365Properties: return new M365PropertiesSection();
				case SectionType.ChildObjects: return new ChildObjectsSection();
				case SectionType.MembershipType: return new MembershipTypeSection();
				case SectionType.AzureGroupSettings: return new AzureGroupSettingsSection();
			}

			throw new ArgumentOutOfRangeException(nameof(sectionTypeArg));
		}

		internal DirectoryObjectViewSectionHolder[] ToHolders()
		{
			return container.Select(x => new DirectoryObjectViewSectionHolder(x)).ToArray();
		}

		internal void RestoreFromHolders(DirectoryObjectViewSectionHolder[] holders)
		{
			// The list is cleared before the null check, so a null array leaves the collection
			// empty. Null holders and holders with no section are skipped.
			container.Clear();

			if (holders == null)
				return;

			foreach (DirectoryObjectViewSectionHolder holder in holders)
			{
				if (holder?.Section != null)
				{
					container.Add(holder.Section);
				}
			}
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
				throw new ArgumentNullException(nameof(children));

			base.AddChildContainers(children);

			// Sections are reported in list order after the base class's children.
			foreach (ConfigurationSettingsContainer item in container)
				children.Add(item);
		}

		#region IEnumerable Members

		/// <summary>
		/// Enumeration is non-generic, so callers use Cast to get typed sections.
		/// </summary>
		public IEnumerator GetEnumerator() => container.GetEnumerator();

		#endregion

		private readonly List<DirectoryObjectViewSection> container = new();
	}
}
