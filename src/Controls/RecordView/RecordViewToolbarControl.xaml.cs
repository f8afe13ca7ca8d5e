/*
 * Turns each toolbar button click into a matching public event with no payload, so the hosting
 * view decides what edit, duplicate, delete, history, favorites and new-window do. The toolbar
 * holds no record and no state of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.RecordView
{
    /// <summary>
    /// Interaction logic for RecordViewToolbarControl.xaml
    /// </summary>
    public partial class RecordViewToolbarControl : UserControl
    {
        public RecordViewToolbarControl()
        {
            InitializeComponent();
        }


        public event EventHandler? onFavoritesClicked;
        private void favorites_Clicked(object sender, RoutedEventArgs e)
        {
            // Each event is raised with the toolbar as sender and null args. With no subscriber,
            // the null-conditional call skips it and the click has no effect.
            onFavoritesClicked?.Invoke(this, null);
        }


        public event EventHandler? onOpenInNewWindowClicked;
        private void openInNewWindow_Clicked(object sender, RoutedEventArgs e)
        {
            onOpenInNewWindowClicked?.Invoke(this, null);
        }


        public event EventHandler? onEditClicked;
        private void editItem_Clicked(object sender, RoutedEventArgs e)
        {
            onEditClicked?.Invoke(this, null);
        }


        public event EventHandler? onDuplicateClicked;
        private void duplicateItem_Clicked(object sender, RoutedEventArgs e)
        {
            onDuplicateClicked?.Invoke(this, null);
        }


        public event EventHandler? onDeleteClicked;
        private void deleteItem_Clicked(object sender, RoutedEventArgs e)
        {
            onDeleteClicked?.Invoke(this, null);
        }


        public event EventHandler? onShowHistoryClicked;
        private void showHistory_Clicked(object sender, RoutedEventArgs e)
        {
            onShowHistoryClicked?.Invoke(this, null);
        }
    }
}
