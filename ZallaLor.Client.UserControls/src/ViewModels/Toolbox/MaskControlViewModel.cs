/*
 * Toolbox item for a mask box. It has no state of its own beyond deletability, copied from toolbox
 * availability at construction, and a delete command that calls the base class's SetDeleted.
 */
using System.ComponentModel;
using ZallaLor.Client.Ui.Common;
using System.Windows.Input;
using ZallaLor.Client.UserControls.Toolbox;
using ZallaLor.Client.Common;
using System.Windows.Media;

namespace ZallaLor.Client.UserControls.ViewModels.Toolbox
{
    public class MaskControlViewModel : ToolboxItem
    {
        #region Private members

        public static SolidColorBrush ThemeColor => WpfHelper.GetAccentColorBrush(ThemeHelper.DefaultTheme);
        private readonly ICommand _deleteCommand;

        #endregion

        #region Constructors

        public MaskControlViewModel()
        {
            IsDeletable = IsToolboxAvailable;
            _deleteCommand = new DelegateCommand(SetDeleted);
        }

        #endregion

        public ICommand DeleteCommand => _deleteCommand;
    }
}
