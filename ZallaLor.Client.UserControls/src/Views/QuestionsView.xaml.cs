/*
 * Code-behind for the questions view that sends the view model's data to the server on Ctrl+Enter,
 * but only when the view model reports that it can send.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using ZallaLor.Client.UserControls.ViewModels;

namespace ZallaLor.Client.UserControls.Views
{
	/// <summary>
	/// Interaction logic for QuestionsView.xaml
	/// </summary>
	public partial class QuestionsView
	{
		public QuestionsView()
		{
			InitializeComponent();
		}

		private void UserControlKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter) // Control + Enter
			{
				// Either Control key counts, and because this runs on key-up of Enter, Control
				// must still be held when Enter is released.
				if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
				{
					var qvm = DataContext as QuestionsViewModel;

					// Without a QuestionsViewModel as data context, the shortcut does nothing.
					if (qvm == null)
						return;

					if (qvm.CanSendToServer)
						qvm.SendToServer();
				}
			}
		}

		private void RadRadioButton_Checked(object sender, RoutedEventArgs e)
		{
		}
	}
}
