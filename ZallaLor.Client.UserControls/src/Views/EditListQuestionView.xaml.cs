namespace ZallaLor.Client.UserControls.Views
{
    public partial class EditListQuestionView
    {
        /// <summary>
        /// Builds the edit-list question view; all layout and bindings come from the XAML.
        /// </summary>
        public EditListQuestionView()
        {
            InitializeComponent();

            // Opening the list fetches its items with the answers given so far; closing it publishes the selection.
            PicklistValues.DropDownOpened += (sender, e) => ((ViewModels.ListQuestionViewModel)DataContext).PicklistOpenedCommand.Execute(null);
            PicklistValues.DropDownClosed += (sender, e) => ((ViewModels.ListQuestionViewModel)DataContext).PicklistClosedCommand.Execute(null);
        }
    }
}
