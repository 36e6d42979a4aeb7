namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// The camera window's content (CameraViewModel): the capture devices and the webcam.
    /// </summary>
    public partial class CameraView
    {
        public CameraView()
        {
            InitializeComponent();
        }
    }
}
