/*
 * Validates an entity's properties by their DataAnnotations attributes and stores the failures per
 * property name. ValidateProperty runs Validator on one property's current value, then either
 * removes its entry or replaces it. Every change passes through SetPropertyErrors or
 * RemovePropertyError, and these raise ErrorsChanged only when the stored list really changes,
 * with the entity as sender.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace DravoNia.UI
{
    /// <summary>
    /// Validates the properties of one entity by their data annotation attributes and keeps the
    /// error messages per property name.
    /// </summary>
    public sealed class BindableValidator
    {
        private readonly INotifyPropertyChanged _entity;
        /// <summary>
        /// Holds only non-empty lists, because SetPropertyErrors removes a key instead of storing
        /// an empty collection; a present key means the property has errors.
        /// </summary>
        private readonly Dictionary<string, Collection<string>> _errors = new Dictionary<string, Collection<string>>();

        public BindableValidator(INotifyPropertyChanged entity)
        {
            if (entity == null) throw new ArgumentNullException("entity");
            _entity = entity;
            IsValidationEnabled = true;
        }

        public bool IsValidationEnabled { get; set; }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public Dictionary<string, Collection<string>> GetAllErrors()
        {
            // Returns copies of each list, so changing the result leaves the stored errors
            // untouched.
            return _errors.ToDictionary(pair => pair.Key, pair => new Collection<string>(pair.Value.ToList()));
        }

        /// <summary>
        /// Validates the named properties, or every annotated property when none is named; true when
        /// all of them are valid.
        /// </summary>
        public bool ValidateProperties(params string[] targets)
        {
            // A null or empty targets array falls back to every property carrying at least one
            // ValidationAttribute. For example, ValidateProperties() on an entity with annotated
            // Name and Age validates both.
            var names = targets != null && targets.Length > 0
                ? targets
                : _entity.GetType().GetRuntimeProperties()
                    .Where(property => property.GetCustomAttributes<ValidationAttribute>().Any())
                    .Select(property => property.Name)
                    .ToArray();
            var isValid = true;
            foreach (var name in names)
            {
                // Using &= rather than && keeps validating after a failure, so every named
                // property's errors are refreshed; a single false makes the result false.
                isValid &= ValidateProperty(name);
            }
            return isValid;
        }

        public bool ValidateProperty(string propertyName)
        {
            var property = _entity.GetType().GetRuntimeProperty(propertyName);
            // An unknown name throws instead of returning false.
            if (property == null) throw new ArgumentException("No property " + propertyName, "propertyName");

            var results = new List<ValidationResult>();
            var context = new ValidationContext(_entity) { MemberName = propertyName };
            // Validates the value the property holds now against its attributes; each failure adds
            // one result whose message is stored.
            var isValid = Validator.TryValidateProperty(property.GetValue(_entity), context, results);
            if (isValid)
            {
                RemovePropertyError(propertyName);
            }
            else
            {
                SetPropertyErrors(propertyName, results.Select(result => result.ErrorMessage));
            }
            return isValid;
        }

        public void AddPropertyError(string propertyName, string errorMessage)
        {
            Collection<string> errors;
            // Builds on a copy of the current list, so SetPropertyErrors sees a longer list and
            // raises ErrorsChanged. Adding the same message twice keeps both.
            var current = _errors.TryGetValue(propertyName, out errors) ? errors.ToList() : new List<string>();
            current.Add(errorMessage);
            SetPropertyErrors(propertyName, current);
        }

        public void RemovePropertyError(string propertyName)
        {
            // Raises ErrorsChanged only when the property had errors; removing an absent name is
            // silent.
            if (_errors.Remove(propertyName))
            {
                OnErrorsChanged(propertyName);
            }
        }

        public void SetAllErrors(IDictionary<string, Collection<string>> entityErrors)
        {
            // Clearing first raises ErrorsChanged for every old property. A property that gets the
            // same errors back raises it a second time, since its key was removed.
            ClearErrors();
            foreach (var pair in entityErrors)
            {
                SetPropertyErrors(pair.Key, pair.Value);
            }
        }

        public void ClearErrors()
        {
            // ToList snapshots the keys, because RemovePropertyError changes the dictionary during
            // the loop.
            foreach (var propertyName in _errors.Keys.ToList())
            {
                RemovePropertyError(propertyName);
            }
        }

        private void SetPropertyErrors(string propertyName, IEnumerable<string> errorMessages)
        {
            var errors = new Collection<string>(errorMessages.ToList());
            // An empty message list means no errors, so the key is removed rather than storing an
            // empty list.
            if (errors.Count == 0)
            {
                RemovePropertyError(propertyName);
                return;
            }
            Collection<string> current;
            // An equal list in the same order raises nothing; for example, storing ["Required"]
            // over ["Required"] is silent.
            if (_errors.TryGetValue(propertyName, out current) && current.SequenceEqual(errors)) return;
            _errors[propertyName] = errors;
            OnErrorsChanged(propertyName);
        }

        private void OnErrorsChanged(string propertyName)
        {
            var handler = ErrorsChanged;
            if (handler != null)
            {
                // The sender is the entity, not this validator.
                handler(_entity, new DataErrorsChangedEventArgs(propertyName));
            }
        }
    }
}
