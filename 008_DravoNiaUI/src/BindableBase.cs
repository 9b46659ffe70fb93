using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    /// <summary>
    /// Property-change base of this library: a setter that changes the stored value raises
    /// PropertyChanged, an equal value raises nothing.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Same rule for a value kept in a shared Reference box.
        /// </summary>
        protected virtual bool SetProperty<T>(Reference<T> storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage.Value, value)) return false;
            storage.Value = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
