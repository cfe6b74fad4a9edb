/*
 * Read-only row data for one approval request in a list. The constructor stores the ID, state,
 * plain and XML descriptions and optional extra description, and each property returns its field
 * unchanged.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;

namespace Daldalio.Adaxes.Web.Core.ListItems
{
	public class ApprovalRequestListItemEntity
	{
		private readonly Guid id;
		private readonly ADM_APPROVALSTATE_ENUM state;
		private readonly string description;
		private readonly string descriptionXml;
		private readonly ApprovalRequestExtraDescription extraDescription;
		/// <summary>
		/// Nullable, so the value can be left unknown instead of false; it is stored independently
		/// of extraDescription and is never derived from it.
		/// </summary>
		private readonly bool? hasExtraDescription;

		public ApprovalRequestListItemEntity(
			Guid id,
			ADM_APPROVALSTATE_ENUM state,
			string description,
			string descriptionXml,
			ApprovalRequestExtraDescription extraDescription,
			bool? hasExtraDescription)
		{
			this.id = id;
			this.state = state;
			this.description = description;
			this.descriptionXml = descriptionXml;
			this.extraDescription = extraDescription;
			this.hasExtraDescription = hasExtraDescription;
		}

		public Guid Id
		{
			get { return id; }
		}

		public ADM_APPROVALSTATE_ENUM State
		{
			get { return state; }
		}

		public string Description
		{
			get { return description; }
		}

		public string DescriptionXml
		{
			get { return descriptionXml; }
		}

		public ApprovalRequestExtraDescription ExtraDescription
		{
			get { return extraDescription; }
		}

		public bool? HasExtraDescription
		{
			get { return hasExtraDescription; }
		}
	}
}
