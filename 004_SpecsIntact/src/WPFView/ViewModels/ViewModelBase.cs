/*
 * Base class for view models. It raises PropertyChanged either from a string name or from a lambda
 * that selects a property. It also offers DataAnnotations validation for a single property, a
 * debug-only check of property names, and the Dispose pattern for derived classes to extend.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        
        protected ViewModelBase()
        {
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The private setter leaves this false unless a derived class overrides the getter, so by
        /// default an invalid name does not throw.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }
        #endregion // INotifyPropertyChanged Members

        #region Debugging Aides

        public virtual string DisplayName { get; protected set; }

        /// <summary>
        /// Warns the developer if this object does not have
        /// a public property with the specified name. This 
        /// method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        #endregion // Debugging Aides


        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }


        /// <summary>
        /// Turns a lambda such as () =&gt; SelectedTabIndex into the name string
        /// "SelectedTabIndex", so a property rename cannot leave a stale name behind.
        /// </summary>
        protected void NotifyPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            var lambda = (LambdaExpression)property;

            MemberExpression memberExpression;

            // When the lambda's body is a conversion, such as a value type converted to object,
            // the member access sits inside a UnaryExpression and is unwrapped first.
            if (lambda.Body is UnaryExpression)
            {
                var unaryExpression = (UnaryExpression)lambda.Body;
                memberExpression = (MemberExpression)unaryExpression.Operand;
            }
            else
                memberExpression = (MemberExpression)lambda.Body;

            OnPropertyChanged(memberExpression.Member.Name);
        }


        protected virtual void ValidateProperty(string propertyName, object value)
        {
            var validationContext = new ValidationContext(this, null, null);
            validationContext.MemberName = propertyName;
            // Validator.ValidateProperty throws a ValidationException when the value breaks a
            // data-annotation attribute on the named property.
            Validator.ValidateProperty(value, validationContext);

        }



        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(Boolean bDisposing)
        {
            // Suppressing finalization is done only on an explicit Dispose; derived classes
            // override this method to release their own resources.
            if (bDisposing)
                GC.SuppressFinalize(this);

        }
    }
}
