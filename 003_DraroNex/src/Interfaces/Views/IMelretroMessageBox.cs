/*
 * Defines a message box. One ShowWindow overload returns nothing; the other also takes a button
 * caption and returns a bool.
 */
using DraroNex.Models;

namespace DraroNex.Interfaces.Views
{
    public interface IMelretroMessageBox
    {
        void ShowWindow(string message, MelretroMessageBoxIcon icon);
        bool ShowWindow(string message, MelretroMessageBoxIcon icon, MelretroMessageBoxButtonCaption buttonCaption);
        void HideWindow();
        void CloseWindow();
    }
}
