using System;
using System.Windows.Input;
using Autodesk.Windows;

namespace BelviLix.Plugins.AutoCAD
{
    /// <summary>
    /// Runs the clicked ribbon button's command in the active document.
    /// </summary>
    public class RibbonCommandHandler : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (parameter is RibbonButton button)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(button.CommandParameter + " ", true, false, true);
            }
        }
    }
}
