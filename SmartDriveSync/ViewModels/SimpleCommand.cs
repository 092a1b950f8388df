/*
 * Implements ICommand by forwarding Execute to the delegate given at construction and reporting
 * every command as always executable.
 */
using System;
using System.Windows.Input;

namespace SmartDriveSync.ViewModels
{
    public class SimpleCommand : ICommand
    {
        private readonly Action<object> executeDelegate;

        public SimpleCommand(Action<object> executeDelegate)
        {
            this.executeDelegate = executeDelegate;
            CanExecuteChanged += SimpleCommandCanExecuteChanged;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The command parameter is passed to the delegate unchanged.
            executeDelegate(parameter);
        }

        public bool CanExecute(object parameter)
        {
            // Returns true for any parameter, so bound controls stay enabled.
            return true;
        }

        private void SimpleCommandCanExecuteChanged(object sender, EventArgs e)
        {
        }

        private void FireExecuteChanged()
        {
            if (CanExecuteChanged != null) ;
        }
    }
}
