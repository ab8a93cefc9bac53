/*
 * Wraps a parameterless action as an ICommand whose executability is a settable flag that starts
 * false.
 */
using System;
using System.Windows.Input;

namespace ALNERA.Services
{
    public class Command : ICommand
    {
        private readonly Action _handler;
        private bool _isEnabled;

        public Command(Action handler)
        { _handler = handler; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Raises CanExecuteChanged only on a real change, so setting the same value twice
                // notifies bound controls once.
                if (value != _isEnabled)
                {
                    _isEnabled = value;
                    if (CanExecuteChanged != null)
                        CanExecuteChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool CanExecute(object parameter)
        { return IsEnabled; }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Ignores the parameter and does not check IsEnabled itself; callers rely on CanExecute
        /// for that.
        /// </summary>
        public void Execute(Object parameter)
        { _handler(); }
    }
}
