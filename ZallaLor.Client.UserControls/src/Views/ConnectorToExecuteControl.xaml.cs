/*
 * Code-behind that only loads the control's XAML markup.
 */
using System.Windows.Controls;

namespace ZallaLor.Client.UserControls.Views;

public partial class ConnectorToExecuteControl : UserControl
{
    public ConnectorToExecuteControl()
    {
        InitializeComponent();
    }
}
