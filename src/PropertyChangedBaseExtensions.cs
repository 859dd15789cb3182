using Caliburn.Micro;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RalveZa.UI
{
    /// <summary>
    /// Extends <see cref="PropertyChangedBase"/> with a setter that notifies.
    /// </summary>
    public static class PropertyChangedBaseExtensions
    {
        /// <summary>
        /// Sets the field to the value and notifies the property change if the value changed.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="obj">The object owning the property.</param>
        /// <param name="field">The backing field of the property.</param>
        /// <param name="value">The new value.</param>
        /// <param name="propertyName">The name of the property; the caller's name by default.</param>
        public static void SetProperty<T>(this PropertyChangedBase obj, ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values, compared by the default comparer, cause no notification.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            // The field is assigned before notifying, so handlers read the new value.
            field = value;
            obj.NotifyOfPropertyChange(propertyName);
        }
    }
}
