/*
 * Stand-in for the Clarity library's MVVM base class (the maker's UI library is not available):
 * raises PropertyChanged by name, by a property lambda, or for all properties at once.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Torritix.Clarity.MVVM
{
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // An empty property name tells WPF that every property of the object changed.
        protected void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }
    }
}
