/*
 * Supplies property-change notification and a dirty flag to the model classes. Setters store
 * through OnPropertyChanged, which assigns and then raises PropertyChanged.
 * OnTrackedPropertyChanged also marks IsChanged before storing when the value differs, and
 * AcceptChanges clears it again. IsChanged announces its own changes through the same event.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MediaConverterPCApp.Logic
{
    public class ModelBase : INotifyPropertyChanged, IChangeTracking
    {
        protected PropertyChangedEventHandler propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        public void InvokePropertyChanged([CallerMemberName] string propertyName = null)
        {
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            propertyChanged?.Invoke(this, eventArgs);
        }

        public void OnTrackedPropertyChanged<T>(ref T storage, T value, bool setDirty = true, [CallerMemberName] string propertyName = null)
        {
            // A null stored value counts as a change even when the new value is also null; with
            // non-null storage, Equals decides.
            if (storage == null || !storage.Equals(value))
            {
                IsChanged = true;
            }

            // Notification is raised whether or not the value differed.
            OnPropertyChanged(ref storage, value, propertyName);
        }

        public void OnPropertyChanged<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            storage = value;
            InvokePropertyChanged(propertyName);
        }

        public void InvokePropertyChanged(string propertyName, System.Action callback)
        {
            InvokePropertyChanged(propertyName);
            // The callback runs only when someone is subscribed, right after they were notified.
            if (propertyChanged != null && callback != null)
            {
                callback();
            }
        }

        protected void SetDirty()
        {
            IsChanged = true;
        }

        public void AcceptChanges()
        {
            IsChanged = false;
        }

        private bool isChanged;

        public bool IsChanged
        {
            get { return isChanged; }
            protected set
            {
                // The guard keeps repeated SetDirty or AcceptChanges calls from raising duplicate
                // notifications.
                if (isChanged == value) return;
                OnPropertyChanged(ref isChanged, value);
            }
        }
    }
}
