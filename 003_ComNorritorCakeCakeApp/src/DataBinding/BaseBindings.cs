/*
 * Gives bindings a base for change notification: one property, several properties, or all
 * properties at once. It also provides an overridable no-op Clear and a BecameDirty event that
 * Dirty raises.
 */
using System;
using System.ComponentModel;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    public abstract class BaseBindings : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BecameDirty;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void NotifyMultiple(params string[] propertyNames)
        {
            foreach (string propertyName in propertyNames)
            {
                NotifyPropertyChanged(propertyName);
            }
        }


        public virtual void UpdateAll()
        {
            // A null property name tells INotifyPropertyChanged listeners that every property
            // changed, so bound views re-read all values.
            NotifyPropertyChanged(null);
        }

        public virtual void Clear()
        {

        }

        public void Dirty()
        {
            BecameDirty?.Invoke(this, new EventArgs());
        }
    }
}
