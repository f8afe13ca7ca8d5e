using System;
using System.Windows.Controls;

namespace PasswordManager.Controls
{
    /// <summary>
    /// The main screen: folders, records and the selected record.
    /// </summary>
    public partial class PasswordManagerControl : UserControl
    {
        public event EventHandler? onLockScreen;

        public PasswordManagerControl()
        {
            InitializeComponent();
        }
    }
}
