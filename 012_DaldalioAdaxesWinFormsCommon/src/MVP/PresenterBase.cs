using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.WinForms.Common.MVP
{
    /// <summary>
    /// Holds the model of a view and the validation rules over it. Each rule is registered under
    /// the name of the model property it checks and gets that name as its scope.
    /// </summary>
    public abstract class PresenterBase<TModel>
        where TModel : IWinModel
    {
        protected PresenterBase(TModel model)
        {
            Model = model;
            Rules = new Dictionary<string, Func<string, IErrorInfo>>();
        }

        public TModel Model { get; private set; }

        /// <summary>
        /// Validation rules keyed by scope; a rule returns null when its property is valid.
        /// </summary>
        protected Dictionary<string, Func<string, IErrorInfo>> Rules { get; private set; }

        /// <summary>
        /// Runs the rules in the order they were added and returns the first error, or null when
        /// every rule passes.
        /// </summary>
        public IErrorInfo GetError()
        {
            foreach (KeyValuePair<string, Func<string, IErrorInfo>> rule in Rules)
            {
                IErrorInfo error = rule.Value(rule.Key);
                if (error != null)
                    return error;
            }
            return null;
        }
    }
}
