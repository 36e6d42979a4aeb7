/*
 * Holds the text and styling of a text note placed from the toolbox. It exposes WPF colours for
 * the view and GDI+ equivalents for drawing onto the page. Underline and strikethrough reach the
 * view as derived colours: each equals the foreground colour when its flag is on and Transparent
 * when it is off, so the line is drawn or hidden by its colour. Every setter assigns and notifies
 * without comparing against the old value.
 */
using System.ComponentModel;
using ZallaLor.Client.Ui.Common;
using System.Windows.Input;
using ZallaLor.Client.UserControls.Toolbox;
using ZallaLor.Client.Common;
using System.Windows.Media;
using ZallaLor.Client.UserControls.Properties;

namespace ZallaLor.Client.UserControls.ViewModels.Toolbox
{
    public class AnnotationControlViewModel : ToolboxItem
    {
        #region Private members

        private string _textContent;
        private bool _isBold;
        private bool _isItalic;
        private bool _isUnderline;
        private bool _isStrikethrough;
        private Color _foregroundColor;

        /// <summary>
        /// A static getter that asks the helper for the default theme's accent brush on each read.
        /// </summary>
        public static SolidColorBrush ThemeColor => WpfHelper.GetAccentColorBrush(ThemeHelper.DefaultTheme);

        private readonly ICommand _deleteCommand;

        #endregion

        #region Constructors

        public AnnotationControlViewModel()
        {
            // Deletability is copied from the base class's toolbox availability once, at
            // construction, and does not follow later changes.
            IsDeletable = IsToolboxAvailable;
            _deleteCommand = new DelegateCommand(SetDeleted);

            // FromRgb sets alpha to 255, so the default text colour is opaque and FontColor
            // carries that alpha into GDI+.
            ForegroundColor = System.Windows.Media.Color.FromRgb(73, 72, 167);
        }

        #endregion

        public string TextContent
        {
            get => _textContent;
            set
            {
                _textContent = value;
                OnPropertyChanged(nameof(TextContent));
            }
        }
        public bool IsBold
        {
            get => _isBold;
            set
            {
                _isBold = value;
                OnPropertyChanged(nameof(IsBold));
            }
        }
        public bool IsItalic
        {
            get => _isItalic;
            set
            {
                _isItalic = value;
                OnPropertyChanged(nameof(IsItalic));
            }
        }
        public bool IsUnderline
        {
            get => _isUnderline;
            set
            {
                _isUnderline = value;
                OnPropertyChanged(nameof(IsUnderline));
                // UnderlineBrush is derived from this flag, so it is notified too; otherwise the
                // view would keep the previous line colour.
                OnPropertyChanged(nameof(UnderlineBrush));
            }
        }
        public bool IsStrikethrough
        {
            get => _isStrikethrough;
            set
            {
                _isStrikethrough = value;
                OnPropertyChanged(nameof(StrikethroughBrush));
            }
        }
        public Color ForegroundColor
        {
            get => _foregroundColor;
            set
            {
                _foregroundColor = value;
                OnPropertyChanged(nameof(ForegroundColor));
            }
        }

        public Color UnderlineBrush
        {
            // Example: with IsUnderline true and ForegroundColor (73,72,167), this returns that
            // same colour; with it false, Transparent.
            get { return (IsUnderline) ? ForegroundColor : Colors.Transparent; }
        }

        public Color StrikethroughBrush
        {
            get { return (IsStrikethrough) ? ForegroundColor : Colors.Transparent; }
        }

        // The note as the page drawing (GDI+) takes it: its text colour, size and background (the view's is clear).
        public System.Drawing.Color FontColor => System.Drawing.Color.FromArgb(ForegroundColor.A, ForegroundColor.R, ForegroundColor.G, ForegroundColor.B);

        /// <summary>
        /// Plain auto-property with no change notification; it starts at 12.
        /// </summary>
        public float FontSizeEm { get; set; } = 12;

        public System.Drawing.Color Color => System.Drawing.Color.Transparent;

        /// <summary>
        /// Reuses the highlight control's delete caption resource.
        /// </summary>
        public string DeleteCaption
        {
            get => Resources.HighlightControl_DeleteCaption;
        }

        public ICommand DeleteCommand => _deleteCommand;
    }
}
