/*
 * Applies additions and removals to the set of unmanaged-account SIDs stored on a configuration
 * object, and builds a readable summary of that change. ExecuteAction reads the SIDs already
 * stored, drops the ones to remove, adds the new ones, and writes the merged set back.
 * BuildOperationDisplayData writes one line for additions and one for removals. Each line names
 * the accounts, or gives only their count when there are more than ten. Names come from a single
 * directory search over every SID, run on first use and cached in sidToAccountPairs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	internal class SetUnmanagedAccountsAction : ActionBase
	{
		#region Constants

		private const string currentVersion = "1.0";

		/// <summary>
		/// Inclusive threshold: 10 SIDs are listed by name, while 11 are shown as the enclosed
		/// number "11".
		/// </summary>
		private const int maxAccountsCountInOperationName = 10;

		#endregion

		#region Fields

		private readonly string[] addUnmanagedAccountSids;

		private readonly string[] removeUnmanagedAccountSids;

		/// <summary>
		/// Starts as null and is filled only through SidToAccountPairs, so the directory is
		/// searched at most once per instance.
		/// </summary>
		private Dictionary<string, AdsPath> sidToAccountPairs;

		#endregion

		#region Initialization

		public SetUnmanagedAccountsAction(string[] addUnmanagedAccountSids, string[] removeUnmanagedAccountSids)
		{
			this.addUnmanagedAccountSids = addUnmanagedAccountSids;
			this.removeUnmanagedAccountSids = removeUnmanagedAccountSids;
		}

		#endregion

		#region Properties

		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			// This action cannot be read from or written to XML; these members and
			// ReadXml/WriteXml throw NotSupportedException.
			get => throw new NotSupportedException();
		}

		protected override string CurrentVersion
		{
			get => currentVersion;
		}

		/// <summary>
		/// An empty dictionary is cached like any other, so a search that finds nothing is not
		/// repeated.
		/// </summary>
		private Dictionary<string, AdsPath> SidToAccountPairs
		{
			get
			{
				if (sidToAccountPairs == null)
				{
					sidToAccountPairs = GetSidToAccountPairs();
				}

				return sidToAccountPairs;
			}
		}

		#endregion

		#region Methods

		public override void ReadXml(XmlReader reader)
		{
			throw new NotSupportedException();
		}

		public override void WriteXml(XmlWriter writer)
		{
			throw new NotSupportedException();
		}

		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			// The target object is ignored, and the type name is matched without regard to case.
			return StringComparer.OrdinalIgnoreCase.Equals("modify unmanage accounts", typeArg);
		}

		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
			if (operationTypes == null)
			{
				throw new ArgumentNullException("operationTypes");
			}

			operationTypes.Add("modify unmanage accounts");
		}

		protected override object ExecuteAction(IAdmTop targetObject)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}

			var admConfigurationSet = targetObject as IAdmObject;
			if (admConfigurationSet == null)
			{
				throw new InvalidCastException(String.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmObject)));
			}

			// Only the keys of the returned pairs are used; they are compared with the SIDs from
			// both arrays.
			var existingUnmanagedAccountPairs = AdmConfigurationSetSettingsHelper.GetUnmanagedAccounts(admConfigurationSet, null);

			// The case-insensitive set treats SIDs that differ only in letter case as one, and
			// duplicate entries collapse.
			var existingUnmanagedAccount = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (var accountPair in existingUnmanagedAccountPairs)
			{
				existingUnmanagedAccount.Add(accountPair.Key);
			}

			// Removal runs before adding, so a SID present in both arrays ends up stored. For
			// example, existing {A}, remove {A}, add {A} gives {A}.
			if (removeUnmanagedAccountSids != null)
			{
				foreach (var sid in removeUnmanagedAccountSids)
				{
					existingUnmanagedAccount.Remove(sid);
				}
			}

			if (addUnmanagedAccountSids != null)
			{
				foreach (var sid in addUnmanagedAccountSids)
				{
					existingUnmanagedAccount.Add(sid);
				}
			}

			// The whole merged set is passed to the helper, not only the changes.
			AdmConfigurationSetSettingsHelper.SetUnmanagedAccounts(admConfigurationSet, existingUnmanagedAccount.ToArray());

			// Nothing is created by this action, so the result is null.
			return null;
		}

		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			var stringBuilder = new StringBuilder();

			// A null or empty array contributes no line to the summary.
			if (addUnmanagedAccountSids is not null && addUnmanagedAccountSids.Length > 0)
			{
				MessageType messageType;
				if (addUnmanagedAccountSids.Length <= maxAccountsCountInOperationName)
				{
					messageType = MessageType.Names;
				}
				else
				{
					messageType = MessageType.Count;
				}

				var template = GetTemplateAdd(messageType);
				switch (messageType)
				{
					case MessageType.Names:
					{
						var name = GetNamesValue(addUnmanagedAccountSids, context);

						stringBuilder.Append(String.Format(CultureInfo.CurrentCulture, template, name));
						break;
					}

					case MessageType.Count:
					{
						var name = GetValueInPropertyValueTeg(addUnmanagedAccountSids.Length, context);

						stringBuilder.Append(String.Format(CultureInfo.CurrentCulture, template, name));
						break;
					}
				}
			}

			if (removeUnmanagedAccountSids is not null && removeUnmanagedAccountSids.Length > 0)
			{
				// The line break is added only when an "add" line was already written, so no
				// leading blank line appears.
				if (stringBuilder.Length > 0)
				{
					stringBuilder.AppendLine();
				}

				MessageType messageType;
				if (removeUnmanagedAccountSids.Length <= maxAccountsCountInOperationName)
				{
					messageType = MessageType.Names;
				}
				else
				{
					messageType = MessageType.Count;
				}

				var template = GetTemplateRemove(messageType);
				switch (messageType)
				{
					case MessageType.Names:
					{
						var name = GetNamesValue(removeUnmanagedAccountSids, context);

						stringBuilder.Append(String.Format(CultureInfo.CurrentCulture, template, name));
						break;
					}

					case MessageType.Count:
					{
						var name = GetValueInPropertyValueTeg(removeUnmanagedAccountSids.Length, context);

						stringBuilder.Append(String.Format(CultureInfo.CurrentCulture, template, name));
						break;
					}
				}
			}

			// If both arrays are null or empty, the primary item is an empty string.
			context.ResultBuilder.SetPrimaryItem(stringBuilder.ToString());
		}

		private static string GetTemplateAdd(MessageType messageType)
		{
			return messageType switch
			{
				MessageType.Names => ActionNameTemplates.AddUnmanagedAccountPresentCapitalized,
				_ => ActionNameTemplates.AddUnmanagedAccountsCountPresentCapitalized
			};
		}

		private static string GetTemplateRemove(MessageType messageType)
		{
			return messageType switch
			{
				MessageType.Names => ActionNameTemplates.RemoveUnmanagedAccountPresentCapitalized,
				_ => ActionNameTemplates.RemoveUnmanagedAccountsCountPresentCapitalized
			};
		}

		private Dictionary<string, AdsPath> GetSidToAccountPairs()
		{
			// One criteria item holds every SID with OR between the values, so a single search
			// matches any of them.
			var simpleCriteriaItem = new SimpleCriteriaItem { Property = "objectSid", Operator = "eq", ValueLogicalOperator = LogicalOperator.Or };

			if (addUnmanagedAccountSids != null)
			{
				simpleCriteriaItem.AddValues(addUnmanagedAccountSids);
			}
			if (removeUnmanagedAccountSids != null)
			{
				simpleCriteriaItem.AddValues(removeUnmanagedAccountSids);
			}

			// Only objects of type "user" are searched. A SID of any other object is not found and
			// is shown as the raw enclosed SID.
			DirectorySearcher searcher = DirectorySearcherBuilder.Everywhere()
				.AddPropertiesToLoad("objectSid")
				.Criteria(new Daldalio.Adaxes.Directory.Criteria.Criteria().AddType("user", simpleCriteriaItem))
				.Build();

			var sidToAccountPairs = new Dictionary<string, AdsPath>(StringComparer.OrdinalIgnoreCase);
			foreach (var searchResult in searcher)
			{
				var sid = searchResult.GetSidValue("objectSid");
				// Results without a readable objectSid are skipped, and their SIDs stay
				// unresolved.
				if (sid != null)
				{
					sidToAccountPairs.Add(sid.ToString(), searchResult.AdsPath);
				}
			}

			return sidToAccountPairs;
		}

		private string GetSingleName(string sid, BuildDisplayDataContext context)
		{
			// The first call triggers the directory search through the lazy property.
			if (SidToAccountPairs.TryGetValue(sid, out AdsPath adsPath))
			{
				return context.DisplayDataHelper.GetObjectDisplayName(adsPath, ObjectDisplayNameOptions.None);
			}
			else
			{
				return context.Formatter.EncloseObjectName(sid);
			}
		}

		private string GetNamesValue(string[] sids, BuildDisplayDataContext context)
		{
			// Callers pass only non-empty arrays. For [A, B, C], "A, B" and "C" are joined through
			// Strings.AndTemplate.
			if (sids.Length == 1)
			{
				return GetSingleName(sids[0], context);
			}
			else
			{
				var firstPart = new List<string>();
				for (var i = 0; i < sids.Length - 1; i++)
				{
					firstPart.Add(GetSingleName(sids[i], context));
				}

				return String.Format(CultureInfo.CurrentCulture, Strings.AndTemplate, firstPart.Join(", ", false), GetSingleName(sids[sids.Length - 1], context));
			}
		}

		/// <summary>
		/// The count is formatted in the current culture and enclosed the same way as other
		/// property values.
		/// </summary>
		private static string GetValueInPropertyValueTeg(int value, BuildDisplayDataContext context)
		{
			var valueAsText = value.ToString(CultureInfo.CurrentCulture);

			return context.Formatter.EnclosePropertyValue(valueAsText);
		}

		#endregion

		/// <summary>
		/// Chooses between listing account names and showing only their count in the summary.
		/// </summary>
		private enum MessageType
		{
			Names,
			Count
		}
	}
}
