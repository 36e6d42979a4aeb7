/*
 * Code-behind for a user control whose constructor only loads its XAML markup and adds no
 * behaviour.
 */
using System.Windows.Controls;

namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// Interaktionslogik für ConstraintView.xaml
    /// </summary>
    public partial class ConstraintView : UserControl
    {
        public ConstraintView()
        {
            InitializeComponent();
        }
    }
}
