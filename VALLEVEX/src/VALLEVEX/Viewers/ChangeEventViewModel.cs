using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using VALLEVEX.Data;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Viewers
{
    /// <summary>
    /// Exposes the model's type list for binding and forwards selection changes to it.
    /// </summary>
    public class ChangeEventViewModel : INotifyPropertyChanged
    {
        ChangeEventModel model;

        public ChangeEventViewModel()
        {
            model = new ChangeEventModel();
        }

        public ObservableCollection<AllowableEventType> EventTypesAllowed
        {
            get
            {
                return model.EventTypesAllowed;
            }
        }

        private PropertyChangedEventHandler PropertyChangedEH;
        /// <summary>
        /// Handlers are added and removed with a compare-and-swap loop: if another thread swaps the
        /// delegate between the read and the exchange, the loop retries with the new value so no
        /// subscription is lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler oldValue, loc, newValue;
                loc = this.PropertyChangedEH;
                do
                {
                    oldValue = loc;
                    newValue = (PropertyChangedEventHandler)Delegate.Combine(oldValue, value);
                    loc = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.PropertyChangedEH, newValue, oldValue);
                } while (loc != oldValue);
            }
            remove
            {
                PropertyChangedEventHandler oldValue, loc, newValue;
                loc = this.PropertyChangedEH;
                do
                {
                    oldValue = loc;
                    newValue = (PropertyChangedEventHandler)Delegate.Remove(oldValue, value);
                    loc = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.PropertyChangedEH, newValue, oldValue);
                } while (loc != oldValue);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a handler removed after the null check
            // cannot cause a null call.
            PropertyChangedEventHandler localList = this.PropertyChangedEH;
            if (localList != null)
            {
                localList(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void SetSelectedEvents(List<EventObj> selectedEvents)
        {
            model.UpdateSelection(selectedEvents);
        }
    }

    /// <summary>
    /// General purpose command handler class contains the execute handler 
    /// action and the CanExecute status of the command.
    /// </summary>
    public class CommandHandler : System.Windows.Input.ICommand
    {
        /// <summary>
        /// The command's enabled state is fixed when it is constructed and CanExecuteChanged is
        /// never raised, so the button state will not change afterwards.
        /// </summary>
        private Action action;
        private bool canExecute;

        public event EventHandler CanExecuteChanged;

        public CommandHandler(Action action, bool canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Returns the value of the canExecute variable to the calling code
        /// </summary>
        /// <param name="parameter"> parameter which should be associated with the Command</param>
        /// <returns>the value of the canExecute variable</returns>
        public bool CanExecute(object parameter)
        {
            return canExecute;
        }

        /// <summary>
        /// Executes the predetermined action
        /// </summary>
        /// <param name="parameter">parameter which should be associated with the Command</param>
        public void Execute(object parameter)
        {
            // The parameter is ignored; a null action throws here rather than in the constructor.
            action();
        }
    }
}
