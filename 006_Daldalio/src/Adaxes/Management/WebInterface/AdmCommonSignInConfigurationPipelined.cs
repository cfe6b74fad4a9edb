/*
 * Answers sign-in condition checks for the common sign-in configuration and converts that
 * configuration to and from JSON through WebInterfaceCommonConfigHelper. IsConditionMet looks the
 * condition id up in a map, built on first use by ReadConditions from the auto-selection rules and
 * then kept in conditionMap for the life of this object. Ids that occur more than once in those
 * rules are stored with a null entry, so checks for them return false.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Management.WebInterface.SignIn.RedirectionConditions;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Management.WebInterface
{
	[ComVisible(true)]
	public class AdmCommonSignInConfigurationPipelined : AdmContainerPipelined, IAdmCommonSignInConfiguration, IAdmWebInterfaceSignInConditionTest, IAdmConfigObjectJson
	{
		/// <summary>
		/// Null until GetConditions first runs; after that it holds the same map, so later changes
		/// to the stored rules are not seen by this instance.
		/// </summary>
		private Dictionary<Guid, RedirectionConditionBase> conditionMap;

		public AdmCommonSignInConfigurationPipelined(AdmCommonSignInConfiguration nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		public string ToJson (string paramsJsonArg)
		{
			return WebInterfaceCommonConfigHelper.CommonSignInConfigToJson(this, paramsJsonArg);
		}

		public void FromJson (string paramsJsonArg, string dataJsonArg)
		{
			WebInterfaceCommonConfigHelper.CommonSignInConfigFromJson(this, dataJsonArg);
		}

		public bool IsConditionMet (string conditionIdArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(conditionIdArg, "conditionIdArg");

			// The Guid constructor throws FormatException for a non-empty string that is not a
			// GUID, so such input fails instead of returning false.
			Guid conditionId = new Guid(conditionIdArg);
			if (!GetConditions().TryGetValue(conditionId, out var condition))
			{
				return false;
			}

			// A null entry marks an id shared by several conditions, so no single condition can be
			// chosen.
			if (condition == null)
			{
				return false;
			}

			// The condition is evaluated against the access token of the client context this
			// object was bound with.
			return condition.IsConditionMet(ObjectInfo.ClientContext.AccessToken);
		}

		private Dictionary<Guid, RedirectionConditionBase> GetConditions ()
		{
			if (conditionMap == null)
			{
				return conditionMap = ReadConditions();
			}

			return conditionMap;
		}

		private Dictionary<Guid, RedirectionConditionBase> ReadConditions ()
		{
			Dictionary<Guid, RedirectionConditionBase> conditionMap = new Dictionary<Guid, RedirectionConditionBase>();

			var signInConfig = CommonSignInConfigHelper.GetWebInterfaceSelection(NonPipelinedObject);

			foreach (WebInterfaceSelectionRule rule in signInConfig.AutoSelection.Rules)
			{
				foreach (RedirectionConditionBase condition in rule.Conditions)
				{
					Guid id = new Guid(condition.Id);
					// For example, if two rules both contain a condition with id X, the first is
					// added and the second turns the entry into null; a third occurrence leaves it
					// null.
					if (conditionMap.ContainsKey(id))
					{
						conditionMap[id] = null;
						continue;
					}

					conditionMap.Add(new Guid(condition.Id), condition);
				}
			}

			return conditionMap;
		}
	}
}
