/*
 * Code-behind for the upload-documents window that, once loaded, moves the window to the
 * bottom-right corner of the desktop work area.
 */
using ZallaLor.Client.UserControls.ViewModels;
using System.Windows;

namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// Interaction logic for UploadDocumentsView.xaml
    /// </summary>
    public partial class UploadDocumentsView
    {
        public UploadDocumentsView()
        {
            InitializeComponent();
        }

        private void RadWindowLoaded(object sender, RoutedEventArgs e)
        {
            var desktopWorkingArea = SystemParameters.WorkArea;

            // The work area excludes the taskbar, and the actual size is known only after layout,
            // which is why this runs on load; a right edge of 1920 and a width of 400 give Left
            // 1520.
            Left = desktopWorkingArea.Right - ActualWidth;
            Top = desktopWorkingArea.Bottom - ActualHeight;
        }
    }
}
