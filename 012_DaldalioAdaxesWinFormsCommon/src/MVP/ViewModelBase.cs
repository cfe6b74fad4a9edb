using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.MVP
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged with args built once per property, and
    /// binds control properties to model properties named through lambdas, so a rename is
    /// checked at compile time.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IWinModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the name of the property the lambda reads, e.g. m => m.IsEnabled gives
        /// "IsEnabled".
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T, object>> property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));

            Expression body = property.Body;
            // A value-type property is boxed to object, which wraps the member access in a
            // conversion.
            if (body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked)
                body = ((UnaryExpression)body).Operand;

            MemberExpression member = body as MemberExpression;
            if (member == null)
                throw new ArgumentException("The expression must read a property.", nameof(property));

            return member.Member.Name;
        }

        public static PropertyChangedEventArgs CreateArgs<T>(Expression<Func<T, object>> property)
        {
            return new PropertyChangedEventArgs(GetPropertyName(property));
        }

        /// <summary>
        /// Two-way binding: the control writes to the model as soon as its property changes.
        /// </summary>
        public static void Bind<TControl, TModel>(TControl control,
            Expression<Func<TControl, object>> controlProperty,
            Expression<Func<TModel, object>> modelProperty,
            BindingSource bs)
            where TControl : IBindableComponent
        {
            control.DataBindings.Add(GetPropertyName(controlProperty), bs, GetPropertyName(modelProperty),
                true, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// One-way binding: the control follows the model and never writes to it.
        /// </summary>
        public static void BindReadOnlyModel<TControl, TModel>(TControl control,
            Expression<Func<TControl, object>> controlProperty,
            Expression<Func<TModel, object>> modelProperty,
            BindingSource bs)
            where TControl : IBindableComponent
        {
            control.DataBindings.Add(GetPropertyName(controlProperty), bs, GetPropertyName(modelProperty),
                true, DataSourceUpdateMode.Never);
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged with the given args, only when the value
        /// differs from the stored one.
        /// </summary>
        protected void Set<T>(ref T field, T value, PropertyChangedEventArgs args)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            NotifyPropertyChanged(args);
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, args);
        }
    }
}
