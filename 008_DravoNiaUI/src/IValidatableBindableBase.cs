/*
 * Bindable contract with a settable IsValidationEnabled switch, its BindableValidator exposed as
 * Errors, an ErrorsChanged event, and GetAllErrors returning messages keyed by string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DravoNia.UI
{
    public interface IValidatableBindableBase : INotifyPropertyChanged
    {
        bool IsValidationEnabled { get; set; }

        BindableValidator Errors { get; }

        event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        Dictionary<string, Collection<string>> GetAllErrors();
    }
}
