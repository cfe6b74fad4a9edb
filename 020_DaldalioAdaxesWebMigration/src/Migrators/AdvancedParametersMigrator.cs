/*
 * Copies selected legacy WebInterfaceSection values into named Web UI advanced parameters. Each
 * write fetches the parameter by name with GetParameter, replaces its Values and stores it back
 * with SetParameter. String collections lose their null and empty entries first, and nothing is
 * written when none remain, so the existing value stays. SetDefaultsCore clears the Values of
 * seven parameters, including AuthTicketLifeTime and RequestSigningEnabled, which MigrateCore
 * never sets.
 */
using System;
using System.Collections.Specialized;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;


namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class AdvancedParametersMigrator: MigratorBase
	{
		private IAdmWebUIAdvancedParameters target;


		public AdvancedParametersMigrator(IAdmWebUIAdvancedParameters target)
		{
			this.target = target;
		}


		protected override void MigrateCore(object source)
		{
			WebInterfaceSection webInterface =
				(WebInterfaceSection)source;


			// The null checks matter because the string overload reads values.Count directly.
			if (webInterface.AllowedForRedirectionHosts != null)
			{
				using (new SectionMark("AllowedForRedirectionHosts"))
				{
					SetParameterValue("Security.AllowedForRedirectionHosts",
						webInterface.AllowedForRedirectionHosts);
				}
			}

			if (webInterface.DisplayNameProperties != null)
			{
				using (new SectionMark("DisplayNameProperties"))
				{
					SetParameterValue("Common.DisplayNameProperties",
						webInterface.DisplayNameProperties);
				}
			}

			// Boolean settings are written every time, with no presence check.
			using (new SectionMark("IFrameEmbeddingAllowed"))
			{
				SetParameterValue("Security.IFrameEmbeddingAllowed",
					webInterface.AllowIFrameEmbedding);
			}

			PasswordManagementElement pwdSettings =
				webInterface.PasswordManagementSettings;

			// Without password management settings, EncryptSensitiveDataEnabled keeps its current
			// value.
			if (pwdSettings != null)
			{
				using (new SectionMark("EncryptSensitiveDataEnabled"))
				{
					SetParameterValue("Security.EncryptSensitiveDataEnabled",
						pwdSettings.EncryptPasswords);
				}
			}

			using (new SectionMark("AdvParamUseMyPropertiesPageAsDefault"))
			{
				SetParameterValue("Common.UseMyPropertiesPageAsDefault",
					webInterface.UseMyPropertiesPageAsDefault);
			}
		}


		protected override void SetDefaultsCore()
		{
			ResetParameterValue("Security.IFrameEmbeddingAllowed");
			ResetParameterValue("Security.EncryptSensitiveDataEnabled");
			ResetParameterValue("Security.AuthTicketLifeTime");
			ResetParameterValue("Security.RequestSigningEnabled");
			ResetParameterValue("Security.AllowedForRedirectionHosts");

			ResetParameterValue("Common.DisplayNameProperties");
			ResetParameterValue("Common.UseMyPropertiesPageAsDefault");
		}


		/// <summary>
		/// Setting Values to null and storing the parameter back is how a parameter is reset here.
		/// </summary>
		private void ResetParameterValue(string parameterName)
		{
			IAdmWebUIAdvancedParameter param =
				target.GetParameter(parameterName);

			param.Values = null;
			target.SetParameter(param);
		}


		private void SetParameterValue(string paramName,
			StringCollection values)
		{
			// Example: {"a", "", null, "b"} becomes ["a", "b"], while {"", ""} writes nothing,
			// just like an empty collection.
			if (values.Count == 0)
				return;

			System.Collections.Generic.List<object> propertyValues =
				new System.Collections.Generic.List<object>(values.Count);

			for (int i = 0; i < values.Count; i++)
			{
				string oneValue = values[i];

				if (!string.IsNullOrEmpty(oneValue))
				{
					propertyValues.Add(oneValue);
				}
			}
			if (propertyValues.Count == 0)
				return;

			SetParameterValue(paramName, propertyValues.ToArray());
		}


		private void SetParameterValue(string paramName,
			bool value)
		{
			// The bool is boxed into a one-element array so all writes share the object[]
			// overload.
			SetParameterValue(paramName, new object[] { value });
		}


		private void SetParameterValue(string paramName,
			object[] values)
		{
			IAdmWebUIAdvancedParameter param =
				target.GetParameter(paramName);

			param.Values = values;
			target.SetParameter(param);
		}
	}
}
