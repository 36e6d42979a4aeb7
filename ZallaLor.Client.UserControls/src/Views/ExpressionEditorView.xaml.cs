/*
 * Code-behind for a Telerik window that opens owned by the application's main window and strips
 * its host window's extra title buttons once loaded.
 */
using System.Windows;
using Telerik.Windows.Controls;
using ZallaLor.Client.UserControls.ViewModels;

namespace ZallaLor.Client.UserControls.Views
{
	/// <summary>
	/// Interaction logic for ExpressionEditorView.xaml
	/// </summary>
	public partial class ExpressionEditorView
	{
		public ExpressionEditorView()
		{
			InitializeComponent();
			Owner = Application.Current.MainWindow;
		}

		private void ExpressionEditorView_OnLoaded(object sender, RoutedEventArgs e)
		{
			// If the sender is not a RadWindow or has no parent Window, the null-conditional chain
			// skips hiding the buttons.
			var parentWindow = (sender as RadWindow)?.ParentOfType<Window>();

			parentWindow?.HideMinimizeAndMaximizeButtons();
		}
	}
}
