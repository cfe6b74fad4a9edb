using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Implements a collection of conditions that comprise a complex condition.
    /// </summary>
    [ComVisible(true)]
    public class AdmConditionSet : AdmMarshalByRefObject, IAdmConditionSet, ICloneable
    {

        /// <summary>
        /// Gets or sets the logical operation between contained conditions.
        /// </summary>
        /// <value>The logical operator.</value>
        /// <remarks>The option "ADM_OPERATION_XOR" is not applicable.</remarks>
        public ADM_LOGICALOPERATION_ENUM LogicalOperator
        {
            get { return this.logicalOperation; }
            set { this.logicalOperation = value; }
        }

        /// <summary>
        /// Gets or sets the conditions of the set.
        /// </summary>
        /// <value>The conditions.</value>
        public IAdmCondition[] Conditions
        {
            get { return this.conditions; }
            set { this.conditions = value; }
        }

        #region Public Internals

        /// <summary>
        /// Creates the new condition with the specified object class.
        /// </summary>
        /// <param name="objectClassArg">The object class.</param>
        /// <returns>The condition object.</returns>
        public IAdmCondition CreateCondition(string objectClassArg)
        {
            // The new condition is created with the set's client context and pipelined mode, and
            // receives the set's holder id when it supports one.
            IAdmCondition result = ConditionFactory.Create(objectClassArg, this.clientContext, this.pipelined);
            IHolderInfo holderInfo = result as IHolderInfo;
            if (holderInfo != null)
            {
                holderInfo.HolderId = this.holderId;
            }

            return result;
        }

        #endregion

        #region Internals

        public AdmConditionSet(string holderId, ClientContext clientContext, bool pipelined)
        {
            this.holderId = holderId;
            this.clientContext = clientContext;
            this.pipelined = pipelined;
        }

        /// <summary>
        /// A set with no holder id: its conditions resolve no holder-bound value references.
        /// </summary>
        public AdmConditionSet(ClientContext clientContext, bool pipelined)
            : this(null, clientContext, pipelined)
        {
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        public object Clone()
        {
            // The shallow copy shares the holder id, client context and pipelined flag. Only the
            // conditions array is rebuilt below, so the clone never shares condition objects with
            // the original.
            AdmConditionSet result = (AdmConditionSet)MemberwiseClone(false);
            // A null or empty array is left as is, so the clone shares it with the original.
            if (result.Conditions != null && result.Conditions.Length > 0)
            {
                List<IAdmCondition> conditions = new List<IAdmCondition>();
                foreach (IAdmCondition condition in result.Conditions)
                {
                    if (condition == null)
                    {
                        // Null entries are preserved so the clone keeps the same length and
                        // positions as the original.
                        conditions.Add(null);
                    }
                    else
                    {
                        ICloneable admCondition = condition as ICloneable;
                        if (admCondition == null)
                        {
                            // A condition that cannot be cloned aborts the whole clone. No partial
                            // result is returned.
                            throw new InvalidCastException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorCantCastCondition, typeof(ICloneable)));
                        }

                        conditions.Add((IAdmCondition)admCondition.Clone());
                    }    
                }

                result.Conditions = conditions.ToArray();
            }
            
            return result;
        }

        #endregion

        #region Fields

        ADM_LOGICALOPERATION_ENUM logicalOperation;
        IAdmCondition[] conditions;

        private ClientContext clientContext;
        private bool pipelined;

        private readonly string holderId;

        #endregion
    }
}
