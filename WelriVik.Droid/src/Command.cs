/*
 * Wraps an Action<object> as an ICommand whose CanExecute is always true; Execute passes its
 * parameter to the action, and CanExecuteChanged is never raised.
 */
using System;
using System.Windows.Input;

namespace WelriVik
{
    public class Command : ICommand
    {
        private Action<object> _action;

        public event EventHandler CanExecuteChanged;

        public Command(Action<object> action)
        {
            _action = action;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _action.Invoke(parameter);
        }
    }
}
