/*
 * Describes a request to cancel a target object's meetings, holding an optional start and end time
 * that the two properties return unchanged. Its text form names only the target, using the
 * cancel-meetings template.
 */
using System;
using System.Globalization;

using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    internal class CancelMeetingsExchangeOperation : TargetObjectExchangeOperation
    {
        private readonly DateTime? startTime;
        private readonly DateTime? endTime;

        public CancelMeetingsExchangeOperation(IAdmObject targetObject, DateTime? startTime, DateTime? endTime) : 
            base(targetObject)
        {
            this.startTime = startTime;
            this.endTime = endTime;
        }

        public DateTime? StartTime
        {
            get
            {
                return this.startTime;
            }
        }

        public DateTime? EndTime
        {
            get
            {
                return this.endTime;
            }
        }

        public override string ToString()
        {
            // Neither time appears in this text; the template receives only the target's display
            // name.
            return String.Format(CultureInfo.CurrentCulture, ActionNameTemplates.CancelMeetingsGeneralPresentCapitalized, BuildTargetObjectDisplayName());
        }
    }
}
