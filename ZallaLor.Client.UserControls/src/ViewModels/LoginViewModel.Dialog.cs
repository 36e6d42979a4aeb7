namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class LoginViewModel
    {
        private bool? _dialogResult;

        /// <summary>
        /// Setting a result closes the dialog with it (CanClose reads it while closing); null leaves it open.
        /// </summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                if (value != null)
                {
                    TryClose(value);
                }
            }
        }

        /// <summary>
        /// The view the dialog was shown in.
        /// </summary>
        public object View { get; private set; }
    }
}
