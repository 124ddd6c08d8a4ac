/*
 * View models derive from this so their setters can call SetField, which compares with
 * EqualityComparer<T>.Default and raises PropertyChanged under the calling property's name, filled
 * in by CallerMemberName.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.ViewModels
{
    internal abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the field and tells the bindings, only when the value changes.
        /// </summary>
        protected void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            // Raised after the write, so a handler that reads the property gets the new value.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
