/*
 * Holds an ordered list of sign-in conditions behind a COM-style interface with index access,
 * removal and a factory for new conditions. The list also contributes each condition as a child
 * settings container. ToHolders and RestoreFromHolders convert the list to and from holder
 * wrappers for serialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;

namespace Daldalio.Adaxes.Management.WebUI.Conditions
{
	public class AdmWebUISignInConditionCollection : AdmWebUIConfigurationSettingsContainer, IAdmWebUISignInConditionCollection
	{
		private readonly List<AdmWebUISignInCondition> container = new List<AdmWebUISignInCondition>();

		public IEnumerator GetEnumerator()
		{
			return this.container.GetEnumerator();
		}

		public int Count
		{
			get { return this.container.Count; }
		}


		public void Add(IAdmWebUISignInCondition itemArg)
		{
			if (itemArg == null)
			{
				throw new ArgumentNullException("itemArg");
			}
			// Only AdmWebUISignInCondition instances are accepted; any other implementation of the
			// interface makes the cast throw InvalidCastException.
			this.container.Add((AdmWebUISignInCondition)itemArg);
		}


		public void Clear()
		{
			this.container.Clear();
		}


		public IAdmWebUISignInCondition GetItem(int indexArg)
		{
			if (indexArg < 0 || indexArg >= this.container.Count)
			{
				// An index outside 0..Count-1 is reported as a COM exception carrying a fixed
				// HRESULT, not as an ArgumentOutOfRangeException.
				throw new ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();
			}
			return this.container[indexArg];
		}


		public void Remove(int indexArg)
		{
			if (indexArg < 0 || indexArg >= this.container.Count)
			{
				throw new ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();
			}
			this.container.RemoveAt(indexArg);
		}


		/// <summary>
		/// Builds an empty condition of the given type without adding it; the caller passes it to
		/// Add. Unknown types throw ArgumentOutOfRangeException.
		/// </summary>
		public IAdmWebUISignInCondition Create(ADM_WEBUI_CONDITIONTYPE_ENUM conditionTypeArg)
		{
			switch (conditionTypeArg)
			{
				case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITION_MEMBER_OF_GROUP:
					return new AdmWebUISignInGroupMemberCondition();
				case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITION_BUSINESS_UNIT:
					return new AdmWebUISignInBusinessUnitCondition();
				case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITION_ATTR_OPERATOR_VALUE:
					return new AdmWebUISignInAttrOperatorValueCondition();
				case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITION_IS_USER:
					return new AdmWebUISignInIsUserCondition();
				case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITION_LOCATION:
					return new AdmWebUISignInLocationCondition();
			}
			throw new ArgumentOutOfRangeException("conditionTypeArg");
		}

		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			// Conditions are appended after the base class's children, in list order.
			base.AddChildContainers(children);
			foreach (AdmWebUISignInCondition item in this.container)
			{
				children.Add(item);
			}
		}

		#region serialization

		internal AdmWebUISignInConditionHolder[] ToHolders()
		{
			return (from x in this.container
							select new AdmWebUISignInConditionHolder(x)).ToArray();
		}

		internal void RestoreFromHolders(AdmWebUISignInConditionHolder[] holders)
		{
			// Replaces the list's contents: it is cleared first, and a null array leaves it empty.
			// Null holders and holders without an instance are skipped, so Count can end up
			// smaller than holders.Length.
			this.container.Clear();
			if (holders == null)
			{
				return;
			}
			foreach (AdmWebUISignInConditionHolder holder in holders)
			{
				if (holder != null && holder.Instance != null)
				{
					this.container.Add(holder.Instance);
				}
			}
		}

		#endregion serialization
	}
}
