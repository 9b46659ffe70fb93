/*
 * Adds validation to BindableBase by owning one BindableValidator built around itself and
 * forwarding the error API to it. The two SetProperty overrides hook validation into property
 * changes: after the base setter reports a change for a named property, ValidateProperty runs.
 * That step is skipped while IsValidationEnabled is false. The public error methods forward to the
 * validator without that check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    public abstract class ValidatableBindableBase : BindableBase, IValidatableBindableBase
    {
        private readonly BindableValidator _bindableValidator;

        protected ValidatableBindableBase()
        {
            // The validator is created in the base constructor, so it exists before any derived
            // constructor body sets properties through SetProperty.
            _bindableValidator = new BindableValidator(this);
        }

        public bool IsValidationEnabled
        {
            get { return _bindableValidator.IsValidationEnabled; }
            set { _bindableValidator.IsValidationEnabled = value; }
        }

        public BindableValidator Errors { get { return _bindableValidator; } }

        /// <summary>
        /// Handlers are attached straight to the validator's event, so they are invoked with
        /// whatever sender the validator raises the event with.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
        {
            add { _bindableValidator.ErrorsChanged += value; }
            remove { _bindableValidator.ErrorsChanged -= value; }
        }

        public Dictionary<string, Collection<string>> GetAllErrors()
        {
            return _bindableValidator.GetAllErrors();
        }

        /// <summary>
        /// Forwards all targets unchanged, without the IsValidationEnabled check that
        /// ValidateProperty applies.
        /// </summary>
        public bool ValidateProperties(params string[] targets)
        {
            return _bindableValidator.ValidateProperties(targets);
        }

        public void ClearErrors()
        {
            _bindableValidator.ClearErrors();
        }

        public void SetAllErrors(IDictionary<string, Collection<string>> entityErrors)
        {
            _bindableValidator.SetAllErrors(entityErrors);
        }

        public void AddPropertyError(string propertyName, string errorMessage)
        {
            _bindableValidator.AddPropertyError(propertyName, errorMessage);
        }

        public void RemovePropertyError(string propertyName)
        {
            _bindableValidator.RemovePropertyError(propertyName);
        }

        protected void ValidateProperty(string propertyName)
        {
            if (_bindableValidator.IsValidationEnabled)
                _bindableValidator.ValidateProperty(propertyName);
        }

        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Validation follows the base call and runs only when that call returns true and a
            // property name is present. A false result, or a null or empty name, skips validation.
            bool isChanged = base.SetProperty(ref storage, value, propertyName);
            if (isChanged && !string.IsNullOrEmpty(propertyName))
                ValidateProperty(propertyName);
            return isChanged;
        }

        protected override bool SetProperty<T>(Reference<T> storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Same rule as the ref overload, for values held in a Foundation Reference<T>.
            bool isChanged = base.SetProperty(storage, value, propertyName);
            if (isChanged && !string.IsNullOrEmpty(propertyName))
                ValidateProperty(propertyName);
            return isChanged;
        }
    }
}
