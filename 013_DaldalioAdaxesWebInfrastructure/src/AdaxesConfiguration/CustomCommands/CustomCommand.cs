using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Parameters;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using globalstrings = Daldalio.Adaxes.Web.Infrastructure.Resources.Strings;


namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.CustomCommands
{
    [ServiceRegistration(typeof(ICustomCommand))]
    public class CustomCommand : DirectoryObject<IAdmCustomCommand>, ICustomCommand
    {
        /// <summary>
        /// ADSI error returned when a property is not set on the object.
        /// </summary>
        private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);
        private const string CurrentDateTimeAttribute = "adm-CurrentDateTime";

        private readonly IParameterConvert parameterConvert;
        private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
        private readonly IAttributeAliasesProvider attributeAliasesProvider;

        public CustomCommand(IAdmTop adaptee, AdmTopAdapterContext context, IParameterConvert parameterConvert,
            IAuthenticatedUserInfoProvider authUserInfoProvider, IAttributeAliasesProvider attributeAliasesProvider)
            : base(adaptee, context)
        {
            ExceptionHelper.ThrowIfNull(parameterConvert, nameof(parameterConvert));
            ExceptionHelper.ThrowIfNull(authUserInfoProvider, nameof(authUserInfoProvider));
            ExceptionHelper.ThrowIfNull(attributeAliasesProvider, nameof(attributeAliasesProvider));

            this.parameterConvert = parameterConvert;
            this.authUserInfoProvider = authUserInfoProvider;
            this.attributeAliasesProvider = attributeAliasesProvider;
        }

        #region Properties

        public Guid CustomCommandId => new Guid(Adaptee.CommandID);

        public string ObjectType
        {
            get { return Adaptee.ObjectType; }
            set { Adaptee.ObjectType = value; }
        }

        public string AdditionalObjectType
        {
            get
            {
                try
                {
                    return Adaptee.AdditionalObjectType;
                }
                catch (COMException ex) when (ex.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
                {
                    return null;
                }
            }
            set { Adaptee.AdditionalObjectType = value; }
        }

        #endregion

        #region ICustomCommand Members

        /// <summary>
        /// Builds parameter DTOs, applying caller defaults matched by name case-insensitively.
        /// Value references are resolved against valueRefsResolveObject, or against the signed-in
        /// user when only a date-time reference needs it.
        /// </summary>
        public ParameterInfoDtoBase[] GetParameters(IDirectoryObject valueRefsResolveObject, ParameterValueDtoBase[] defaultValues)
        {
            //Dict for faster access
            Dictionary<string, ParameterValueDtoBase> defValuesDict = new(StringComparer.OrdinalIgnoreCase);
            if (defaultValues != null)
            {
                foreach (var defaultValue in defaultValues)
                {
                    // Null entries are skipped, and when names repeat the first occurrence wins.
                    if (defaultValue is not null && !defValuesDict.ContainsKey(defaultValue.Name))
                        defValuesDict.Add(defaultValue.Name, defaultValue);
                }
            }

            IAdmParameter[] rawParams = Adaptee.Parameters;
            if (rawParams.IsNullOrEmpty())
                return [];

            IDirectoryObject initiator = valueRefsResolveObject;

            var resultList = new List<ParameterInfoDtoBase>(rawParams.Length);

            foreach (IAdmParameter rawParam in rawParams)
            {
                if (defValuesDict.TryGetValue(rawParam.Name, out var defValueTmp))
                {
                    object defValue = defValueTmp.GetValue();
                    // Overwrites the default on the raw parameter so that resolving references and
                    // building the DTO both see the caller's value.
                    rawParam.DefaultValue = this.parameterConvert.ToRawParameterValue(defValue, rawParam, true);
                }

                string[] warns = null;
                IAdmCustomCommandParameter cmdParam = (IAdmCustomCommandParameter)rawParam;

                bool clientRefresh = true;
                if (valueRefsResolveObject != null || IsNeedResolveParameter(cmdParam))
                {
                    // Resolved on the server, so the client is told not to refresh the value
                    // itself.
                    clientRefresh = false;

                    // Fetched lazily, at most once, and only when some parameter needs resolving.
                    if (initiator == null)
                        initiator = authUserInfoProvider.GetAuthUser().As<IDirectoryUser>();

                    // initiator must also implement IRawAdapteeProvider<IAdmTop>, otherwise this
                    // cast throws.
                    cmdParam = cmdParam.ResolveValueReferences(((IRawAdapteeProvider<IAdmTop>)initiator).Adaptee,
                        out warns);
                }

                var parameterInfoDto = this.parameterConvert.FromRawParameter(cmdParam, clientRefresh);
                parameterInfoDto.Warnings = warns;

                resultList.Add(parameterInfoDto);
            }

            return resultList.ToArray();
        }

        #endregion


        /// <summary>
        /// True only for edit-box parameters whose string default starts with "%" plus the current
        /// date-time attribute or its alias, case-insensitively, e.g. "%adm-CurrentDateTime%".
        /// </summary>
        private bool IsNeedResolveParameter(IAdmCustomCommandParameter customCommandRawParameter)
        {
            string defaultValue = customCommandRawParameter.DefaultValue as string;
            if ((customCommandRawParameter.Type != ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_EDIT) || defaultValue == null)
                return false;

            var aliases = this.attributeAliasesProvider.GetAliasesAttributes();

            List<string> aliasesToCheck = new(2)
            {
                //It has to be checked always
                CurrentDateTimeAttribute
            };

            string curDateTimeAlias = GetPropertyAlias(aliases, CurrentDateTimeAttribute);
            if (curDateTimeAlias != null)
                aliasesToCheck.Add(curDateTimeAlias);

            foreach (var ator in aliasesToCheck)
                if (defaultValue.StartsWith('%' + ator, StringComparison.OrdinalIgnoreCase))
                    return true;

            return false;
        }

        /// <summary>
        /// Returns property's alias.
        /// </summary>
        /// <param name="attributeAliases">List of <see cref="AttributeAlias"/>.</param>
        /// <param name="propertyName">LDAP attribute name.</param>
        /// <returns>Alias or <see langword="null"/> if not exists.</returns>
        private static string GetPropertyAlias(
            IList<AttributeAlias> attributeAliases, string propertyName)
        {
            // Returns the first alias that lists the attribute; later matches are ignored.
            foreach (var item in attributeAliases)
            {
                if (item.Attributes.Contains(propertyName, StringComparer.OrdinalIgnoreCase))
                    return item.Name;
            }

            return null;
        }

    }
}
