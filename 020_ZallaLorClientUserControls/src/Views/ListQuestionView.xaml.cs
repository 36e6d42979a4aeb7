using System.Windows;

namespace ZallaLor.Client.UserControls.Views
{
    public partial class ListQuestionView
    {
        /// <summary>
        /// Builds the list question view; all layout and bindings come from the XAML.
        /// </summary>
        public ListQuestionView()
        {
            InitializeComponent();
        }
    }
}
