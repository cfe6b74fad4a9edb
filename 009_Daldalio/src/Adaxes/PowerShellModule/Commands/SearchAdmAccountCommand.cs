/*
 * Defines the Search-AdmAccount cmdlet, whose account condition is chosen through PowerShell
 * parameter sets. Each public property stores its value with SetParameter and reads it with
 * GetParameter under the property's own name, with the second argument as its default. Explicit
 * ISearchAdmAccountCommand members mirror every property and turn switches into bool.
 * CreateExecutor passes the cmdlet itself to a SearchAdmAccountCommandExecutor, so the search can
 * read these values from there.
 */
using System;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Directory;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    [Cmdlet(VerbsCommon.Search, "AdmAccount")]
    public class SearchAdmAccountCommand: BaseCommand, ISearchAdmAccountCommand
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new SearchAdmAccountCommandExecutor(this);
        }

        /// <summary>
        /// Each of the seven condition switches is mandatory in its own parameter set and belongs
        /// to no other set, so a call picks the set by the one switch it gives. Two condition
        /// switches, such as -LockedOut -PasswordExpired, cannot bind together.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "AccountDisabled")]
        public SwitchParameter AccountDisabled
        {
            get
            {
                return GetParameter<SwitchParameter>("AccountDisabled", new SwitchParameter(false));
            }
            set
            {
                SetParameter("AccountDisabled", value);
            }
        }

        /// <summary>
        /// Casting the switch yields true only when it was supplied, and the fallback
        /// SwitchParameter(false) reads as false.
        /// </summary>
        bool ISearchAdmAccountCommand.AccountDisabled
        {
            get { return (bool) AccountDisabled; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "AccountExpired")]
        public SwitchParameter AccountExpired
        {
            get
            {
                return GetParameter<SwitchParameter>("AccountExpired", new SwitchParameter(false));
            }
            set
            {
                SetParameter("AccountExpired", value);
            }
        }

        bool ISearchAdmAccountCommand.AccountExpired
        {
            get { return (bool) AccountExpired; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "AccountExpiring")]
        public SwitchParameter AccountExpiring
        {
            get
            {
                return GetParameter<SwitchParameter>("AccountExpiring", new SwitchParameter(false));
            }
            set
            {
                SetParameter("AccountExpiring", value);
            }
        }

        bool ISearchAdmAccountCommand.AccountExpiring
        {
            get { return (bool) AccountExpiring; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "AccountInactive")]
        public SwitchParameter AccountInactive
        {
            get
            {
                return GetParameter<SwitchParameter>("AccountInactive", new SwitchParameter(false));
            }
            set
            {
                SetParameter("AccountInactive", value);
            }
        }

        bool ISearchAdmAccountCommand.AccountInactive
        {
            get { return (bool) AccountInactive; }
        }

        /// <summary>
        /// ComputersOnly and UsersOnly name no parameter set, so either can be added to any of the
        /// condition sets.
        /// </summary>
        [Parameter]
        public SwitchParameter ComputersOnly
        {
            get
            {
                return GetParameter<SwitchParameter>("ComputersOnly", new SwitchParameter(false));
            }
            set
            {
                SetParameter("ComputersOnly", value);
            }
        }

        bool ISearchAdmAccountCommand.ComputersOnly
        {
            get { return (bool) ComputersOnly; }
        }

        /// <summary>
        /// DateTime is accepted only with -AccountExpiring or -AccountInactive, and when it is not
        /// given the getter returns DateTime.MinValue.
        /// </summary>
        [Parameter(ParameterSetName = "AccountExpiring")]
        [Parameter(ParameterSetName = "AccountInactive")]
        public DateTime DateTime
        {
            get { return GetParameter("DateTime", DateTime.MinValue); }
            set
            {
                SetParameter("DateTime", value);
            }
        }

        DateTime ISearchAdmAccountCommand.DateTime
        {
            get { return DateTime; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "LockedOut")]
        public SwitchParameter LockedOut
        {
            get
            {
                return GetParameter<SwitchParameter>("LockedOut", new SwitchParameter(false));
            }
            set
            {
                SetParameter("LockedOut", value);
            }
        }

        bool ISearchAdmAccountCommand.LockedOut
        {
            get { return (bool) LockedOut; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "PasswordExpired")]
        public SwitchParameter PasswordExpired
        {
            get
            {
                return GetParameter<SwitchParameter>("PasswordExpired", new SwitchParameter(false));
            }
            set
            {
                SetParameter("PasswordExpired", value);
            }
        }

        bool ISearchAdmAccountCommand.PasswordExpired
        {
            get { return (bool) PasswordExpired; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "PasswordNeverExpires")]
        public SwitchParameter PasswordNeverExpires
        {
            get
            {
                return GetParameter<SwitchParameter>("PasswordNeverExpires", new SwitchParameter(false));
            }
            set
            {
                SetParameter("PasswordNeverExpires", value);
            }
        }

        bool ISearchAdmAccountCommand.PasswordNeverExpires
        {
            get { return (bool) PasswordNeverExpires; }
        }

        /// <summary>
        /// TimeSpan shares the AccountExpiring and AccountInactive sets with DateTime and falls
        /// back to TimeSpan.Zero when it is absent.
        /// </summary>
        [Parameter(ParameterSetName = "AccountExpiring")]
        [Parameter(ParameterSetName = "AccountInactive")]
        public TimeSpan TimeSpan
        {
            get
            {
                return GetParameter("TimeSpan", TimeSpan.Zero);
            }
            set
            {
                SetParameter("TimeSpan", value);
            }
        }

        TimeSpan ISearchAdmAccountCommand.TimeSpan
        {
            get { return TimeSpan; }
        }

        [Parameter]
        public SwitchParameter UsersOnly
        {
            get
            {
                return GetParameter<SwitchParameter>("UsersOnly", new SwitchParameter(false));
            }
            set
            {
                SetParameter("UsersOnly", value);
            }
        }

        bool ISearchAdmAccountCommand.UsersOnly
        {
            get { return (bool) UsersOnly; }
        }

        /// <summary>
        /// ValidateRange rejects negative sizes before the setter runs, while 0 is still accepted;
        /// without the parameter the page size is 256.
        /// </summary>
        [Parameter]
        [ValidateNotNullOrEmpty]
        [ValidateRange(0, Int32.MaxValue)]
        public int ResultPageSize
        {
            get { return GetParameter("ResultPageSize", 256); }
            set
            {
                SetParameter("ResultPageSize", value);
            }
        }

        int ISearchAdmAccountCommand.ResultPageSize
        {
            get { return ResultPageSize; }
        }

        /// <summary>
        /// ResultSetSize stays null unless it is given, and a null value passes through the setter
        /// unchecked.
        /// </summary>
        [Parameter]
        public int? ResultSetSize
        {
            get { return GetParameter<int?>("ResultSetSize", null); }
            set
            {
                // Only a supplied value of zero or less is refused: -ResultSetSize 0 throws
                // ArgumentOutOfRangeException, while 5 is stored as given.
                if(value.HasValue && value.Value <= 0)
                    throw new ArgumentOutOfRangeException("value");
                SetParameter("ResultSetSize", value);
            }
        }

        int? ISearchAdmAccountCommand.ResultSetSize
        {
            get { return ResultSetSize; }
        }

        /// <summary>
        /// ValidateNotNull stops a null search base, but an empty string still binds; when the
        /// parameter is omitted the getter yields null.
        /// </summary>
        [Parameter]
        [ValidateNotNull]
        public string SearchBase
        {
            get { return GetParameter<string>("SearchBase", null); }
            set
            {
                SetParameter("SearchBase", value);
            }
        }

        string ISearchAdmAccountCommand.SearchBase
        {
            get { return SearchBase; }
        }

        /// <summary>
        /// Subtree is the scope when none is given, and the property is virtual so a derived cmdlet
        /// can override it.
        /// </summary>
        [Parameter]
        [ValidateNotNullOrEmpty]
        public virtual ADSearchScope SearchScope
        {
            get
            {
                return GetParameter("SearchScope", ADSearchScope.Subtree);
            }
            set
            {
                SetParameter("SearchScope", value);
            }
        }

        /// <summary>
        /// These members return the public properties unchanged, so a default seen here, such as
        /// Subtree or 256, is also what the interface reports.
        /// </summary>
        ADSearchScope ISearchAdmAccountCommand.SearchScope
        {
            get { return SearchScope; }
        }
    }
}
