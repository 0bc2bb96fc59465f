/*
 * A WPF command whose CanExecute always returns true. CanExecuteChanged is forwarded to
 * CommandManager.RequerySuggested, so WPF re-queries the command whenever the command manager
 * suggests a refresh.
 */
using System;
using System.Windows.Input;

namespace VelneTra.Commands
{
    public class CancelCommand : ICommand
    {
        object parameter;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public CancelCommand(object parm)
        {
            parameter = parm;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }
        
        public void Execute(object parameter)
        {
        }
    }
}
