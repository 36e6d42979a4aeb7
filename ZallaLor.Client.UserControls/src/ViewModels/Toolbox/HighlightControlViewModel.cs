/*
 * View model for a highlight box placed from the toolbox. It keeps one WPF highlight colour,
 * notified on every set, and mirrors it as a GDI+ colour for drawing onto the page. Its delete
 * command calls the base class's SetDeleted.
 */
using System.ComponentModel;
using ZallaLor.Client.Ui.Common;
using System.Windows.Input;
using ZallaLor.Client.UserControls.Toolbox;
using ZallaLor.Client.Common;
using System.Windows.Media;

namespace ZallaLor.Client.UserControls.ViewModels.Toolbox
{
    public class HighlightControlViewModel : ToolboxItem
    {
        #region Private members

        private Color _highlightColor;

        public static SolidColorBrush ThemeColor => WpfHelper.GetAccentColorBrush(ThemeHelper.DefaultTheme);

        private readonly ICommand _deleteCommand;

        #endregion

        #region Constructors

        public HighlightControlViewModel()
        {
            // Copied once from the base class's toolbox availability.
            IsDeletable = IsToolboxAvailable;
            _deleteCommand = new DelegateCommand(SetDeleted);

            // FromRgb gives alpha 255, so the default highlight is opaque until a colour with
            // lower alpha is assigned.
            HighlightColor = System.Windows.Media.Color.FromRgb(255, 255, 0);
        }

        #endregion

        public Color HighlightColor
        {
            get => _highlightColor;
            set
            {
                _highlightColor = value;
                OnPropertyChanged(nameof(HighlightColor));
            }
        }

        /// <summary>The highlight colour as the page drawing (GDI+) takes it.</summary>
        public System.Drawing.Color Color => System.Drawing.Color.FromArgb(HighlightColor.A, HighlightColor.R, HighlightColor.G, HighlightColor.B);

        public ICommand DeleteCommand => _deleteCommand;
    }
}
