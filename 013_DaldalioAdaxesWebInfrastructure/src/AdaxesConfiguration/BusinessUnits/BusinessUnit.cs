/*
 * Exposes the column settings of a business unit configuration object as a ColumnsDto. The adaptee
 * call is traced on entry and exit, and any failure is traced and rethrown as the exception
 * returned by the context's NormalizeException.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.BusinessUnits
{
    [ServiceRegistration(typeof(IBusinessUnit))]
    public class BusinessUnit : AdaxesConfigurationObject<IAdmBusinessUnit>, IBusinessUnit
    {
        public BusinessUnit(Interop.Adsi.IAdmTop adaptee, AdmTopAdapterContext context) : base(adaptee, context)
        {
        }

        public ColumnsDto GetColumns()
        {
            //// Semantically equal to GetColumnSettings
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmBusinessUnit.GetColumnSettings");
            // Declared outside the try so the result stays in scope for the conversion that
            // follows the block.
            Interop.Adsi.Utils.IAdmColumnSettings columns;
            try
            {
                columns = Adaptee.GetColumnSettings();
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmBusinessUnit.GetColumnSettings");
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmBusinessUnit.GetColumnSettings", ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
            // Conversion runs after the try block, so an exception thrown here is neither traced
            // nor normalized.
            return Context.AdsiConvert.FromAdmColumnSettings(columns, true);
        }
    }
}
