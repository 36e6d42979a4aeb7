/*
 * Code-behind that only builds the edit-question view's XAML-defined content.
 */
using System.Windows;

namespace ZallaLor.Client.UserControls.Views
{
    public partial class EditQuestionView
    {
        public EditQuestionView()
        {
            InitializeComponent();
        }
    }
}
