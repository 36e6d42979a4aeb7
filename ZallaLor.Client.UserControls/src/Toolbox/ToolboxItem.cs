/*
 * Holds one drawn annotation on an image preview: its start and end points, selection and deletion
 * flags, and the zoom and offset values of the view it was drawn in. Setters on the backed
 * properties raise PropertyChanged through OnPropertyChanged so bound views update, while the
 * plain auto-properties raise nothing. Left, Top, Right and Bottom turn the start and end points
 * into a box, which GetAnnotationGraphicLocation maps onto the full-size image and GetJsonMetadata
 * writes into an upload request.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.Toolbox
{
    public class ToolboxItem : IToolboxItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Clears the selection along with setting the deleted flag, so a deleted item is not left
        /// selected; listeners get IsDeleted first, then IsSelected.
        /// </summary>
        public void SetDeleted(object obj)
        {
            IsDeleted = true;
            IsSelected = false;
        }

        #region Properties
        /// <summary>
        /// The auto-properties here and further down raise no PropertyChanged, so bound views do
        /// not see later changes to them.
        /// </summary>
        public int StartX { get; set; }
        public int StartY { get; set; }
        public int EndX { get; set; }
        public int EndY { get; set; }

        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether the workspace's toolbox is on; items made while it is on can be deleted.
        /// </summary>
        public static bool IsToolboxAvailable { get; set; } = true;

        private bool _isDeletable;
        public bool IsDeletable
        {
            get { return _isDeletable; }
            set { _isDeletable = value;
                OnPropertyChanged();
            }
        }
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value;
                OnPropertyChanged();
            }
        }
        private double _scaleFactor;
        public double ScaleFactor
        {
            get { return _scaleFactor; }
            set { _scaleFactor = value;
                OnPropertyChanged();
            }
        }

        private double _horizontal;
        public double Horizontal
        {
            get { return _horizontal; }
            set { _horizontal = value;
                OnPropertyChanged();
            }
        }

        private double _vertical;
        public double Vertical
        {
            get { return _vertical; }
            set { _vertical = value;
                OnPropertyChanged();
            }
        }

        private double _actualScaleFactor;
        public double ActualScaleFactor
        {
            get { return _actualScaleFactor; }
            set { _actualScaleFactor = value;
                OnPropertyChanged();
            }
        }

        private float _imageWidth;
        public float ImageWidth
        {
            get { return _imageWidth; }
            set { _imageWidth = value;
                OnPropertyChanged();
            }
        }

        private float _imageHeight;
        public float ImageHeight
        {
            get { return _imageHeight; }
            set { _imageHeight = value;
                OnPropertyChanged();
            }
        }

        public double StartControlXPos { get; set; }
        public double StartControlYPos { get; set; }
        public double EndControlXPos { get; set; }
        public double EndControlYPos { get; set; }
        public float ControlWidth { get; set; }
        public float ControlHeight { get; set; }
        public double CompositionZoom { get; set; }
        public double XPositionView { get; set; }
        public double YPositionView { get; set; }
        /// <summary>
        /// Min and max of start and end give the same box whichever corner the drag began from.
        /// </summary>
        public double Left => System.Math.Min(StartControlXPos, EndControlXPos);
        public double Top => System.Math.Min(StartControlYPos, EndControlYPos);
        public double Right => System.Math.Max(StartControlXPos, EndControlXPos);
        public double Bottom => System.Math.Max(StartControlYPos, EndControlYPos);
        /// <summary>
        /// No Height property exists; callers use Bottom - Top instead.
        /// </summary>
        public double Width => Right - Left;
        public double RotationAngle { get; set; }
        public double Opacity { get; set; } = 1;

        #endregion

        /// <summary>
        /// The drawn area taken back to preview pixels (through ScaleFactor), then to the image's own size
        /// (through the preview size it was drawn on), kept inside the image.
        /// </summary>
        public (double top, double left, double width, double height) GetAnnotationGraphicLocation(int imageWidth, int imageHeight)
        {
            // A ScaleFactor of zero or less, or a ControlWidth or ControlHeight of zero, falls
            // back to 1 so the division cannot blow up. For example, with ScaleFactor 2,
            // ControlWidth 400 and imageWidth 1600, sx is 4, so Left 100 maps to 200, and Width
            // 300 maps to 600, which is then capped at 1600 - 200.
            var scale = ScaleFactor > 0 ? ScaleFactor : 1;
            double sx = ControlWidth > 0 ? imageWidth / ControlWidth : 1, sy = ControlHeight > 0 ? imageHeight / ControlHeight : 1;
            var left = System.Math.Max(0, Left / scale * sx);
            var top = System.Math.Max(0, Top / scale * sy);
            return (top, left, System.Math.Min(Width / scale * sx, imageWidth - left), System.Math.Min((Bottom - Top) / scale * sy, imageHeight - top));
        }

        public ZallaLor.WebService.Json.Dto.JsonMetadataUploadRequest GetJsonMetadata(string templateName, string sessionId, string timeStamp)
        {
            var metadata = new ZallaLor.WebService.Json.Dto.JsonMetadataUploadRequest { SessionId = sessionId, TimeStamp = timeStamp };
            metadata.TemplateQuestions["TemplateName"] = templateName;
            // Uses the runtime type name, so a subclass reports its own name rather than
            // ToolboxItem.
            metadata.TemplateQuestions["Annotation"] = GetType().Name;
            // Writes the box in control coordinates, not image pixels. InvariantCulture keeps the
            // decimal point a dot on any locale, so the commas only ever separate the four values.
            metadata.TemplateQuestions["Area"] = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom);
            return metadata;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Reads the event into a local first, so a handler removed between the null check and
            // the call cannot cause a null call.
            var handler = PropertyChanged;
            if (handler == null)
                return;

            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
