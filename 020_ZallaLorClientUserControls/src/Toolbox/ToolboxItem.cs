using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.Toolbox
{
    public class ToolboxItem : IToolboxItem, INotifyPropertyChanged
    {
        /// <summary>
        /// The argument is ignored; clearing selection alongside deletion keeps a deleted region
        /// from staying selected.
        /// </summary>
        public void SetDeleted(object obj)
        {
            IsDeleted = true;
            IsSelected = false;
        }

        #region Properties
        /// <summary>
        /// Start and end coordinates raise no change notification, so bindings to them do not
        /// refresh when they are reassigned.
        /// </summary>
        public int StartX { get; set; }
        public int StartY { get; set; }
        public int EndX { get; set; }
        public int EndY { get; set; }

        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            // Every assignment raises PropertyChanged, even when the new value equals the old one.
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

        /// <summary>
        /// ScaleFactor and ActualScaleFactor are stored independently; setting one never updates
        /// the other.
        /// </summary>
        private double _actualScaleFactor;
        public double ActualScaleFactor
        {
            get { return _actualScaleFactor; }
            set { _actualScaleFactor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Image size is kept as float while the offsets and scales are double.
        /// </summary>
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

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler == null)
                return;

            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
