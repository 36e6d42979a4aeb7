/*
 * A modal message window: Show builds one with the given title and message text and blocks until
 * the user closes it with the OK button. GetResourceText returns the text of the embedded resource
 * whose name matches case-insensitively, or null when none does.
 */
using System.IO;
using System.Windows;

namespace ZallaLor.Client.OutlookAddIn
{
    /// <summary>
    /// Interaction logic for Alert.xaml
    /// </summary>
    public partial class Alert : Window
    {
        public Alert()
        {
            InitializeComponent();
        }

        private static string GetResourceText(string resourceName)
        {
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            var resourceNames = asm.GetManifestResourceNames();
            foreach (var t in resourceNames)
            {
                if (string.Compare(resourceName, t, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (var resourceReader = new StreamReader(asm.GetManifestResourceStream(t)))
                    {
                        return resourceReader?.ReadToEnd();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// ShowDialog returns only after BtnOkClick or another close, so callers wait for the user
        /// to dismiss the message.
        /// </summary>
        public static void Show(string title, string message)
        {
            new Alert
            {
                Title = title,
                TbMessage =
                {
                    Text = message
                }
            }.ShowDialog();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
