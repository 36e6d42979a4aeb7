using System;
using System.IO;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using ZallaLor.Client.UserControls.ViewModels;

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

        // A snapshot is saved as a JPEG in the temporary folder; the view model's FilePath names it.
        private void OnSnapshotTaken(object sender, SnapshotTakenEventArgs e)
        {
            var model = (CameraViewModel)DataContext;
            model.FilePath = Path.Combine(Path.GetTempPath(), model.CameraSnapshotFilePrefix + " " + DateTime.Now.Ticks + ".jpg");
            using (var file = File.Create(model.FilePath))
            {
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(e.Snapshot));
                encoder.Save(file);
            }
        }
    }
}
