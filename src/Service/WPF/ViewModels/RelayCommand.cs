/*
 * Minimal ICommand that wraps an action and an optional enabled check. It ignores the command
 * parameter.
 */
using System;
using System.Windows.Input;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.WPF.ViewModels
{
    internal sealed class RelayCommand : ICommand
    {
        private Action execute;

        private Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Hooking into RequerySuggested makes WPF re-query CanExecute on its own input events,
            // so for example the Confirm buttons enable as text is typed.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// With no check supplied, the command is always enabled.
        /// </summary>
        public bool CanExecute(object parameter) => canExecute?.Invoke() ?? true;

        public void Execute(object parameter) => execute.Invoke();
    }
}
