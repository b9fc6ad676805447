/*
 * A base class that gives view models a PropertyChanged event and a helper that raises it by
 * property name.
 */
using System;
using System.ComponentModel;

namespace Syrevel.ViewModels
{
    /// <summary>
    /// ViewModelのベースクラス
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String sName)
        {
            // The local copy guards against the last listener detaching between the check and the
            // call. The name passed in must match the property name exactly, or bindings ignore
            // the notification.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(sName));
            }
        }
    }
}
