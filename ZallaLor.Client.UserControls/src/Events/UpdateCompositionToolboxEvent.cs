/*
 * A snapshot of the composition toolbox sent as one message. It holds twelve Can flags, which say
 * whether each edit command is available, and eight Is flags for the image processing options. The
 * constructor copies each argument into the property of the same name. The properties have public
 * setters, so a receiver can still change the snapshot after it is sent.
 */
namespace ZallaLor.Client.UserControls.Events
{
    public class UpdateCompositionToolboxEvent
    {
        #region Constructor

        /// <summary>
        /// All twenty parameters are bool, so the compiler cannot catch arguments passed in the
        /// wrong order. Match the parameter order exactly or use named arguments.
        /// </summary>
        public UpdateCompositionToolboxEvent(bool canSaveCompositionDocument, bool canSaveComposition,
            bool canInsertSplitterPage,
            bool canInsertBlankPage, bool canDeleteBlankPages, bool canRotatePagesCw, bool canRotatePagesCcw,
            bool canFlipPages, bool canDeletePages, bool canUndoDeletePages, bool canClearComposition, bool canCrop,
            bool isBinarization, bool isOrientation, bool isDeskew, bool isDenoise, bool isSmoothing, 
            bool isInvertText, bool isDotRemoval, bool isLineRemoval)
        {
            CanSaveCompositionDocument = canSaveCompositionDocument;
            CanSaveComposition = canSaveComposition;
            CanInsertSplitterPage = canInsertSplitterPage;
            CanInsertBlankPage = canInsertBlankPage;
            CanDeleteBlankPages = canDeleteBlankPages;
            CanRotatePagesCw = canRotatePagesCw;
            CanRotatePagesCcw = canRotatePagesCcw;
            CanFlipPages = canFlipPages;
            CanDeletePages = canDeletePages;
            CanUndoDeletePages = canUndoDeletePages;
            CanClearComposition = canClearComposition;
            CanCrop = canCrop;
            IsBinarization = isBinarization;
            IsOrientation = isOrientation;
            IsDeskew = isDeskew;
            IsDenoise = isDenoise;
            IsSmoothing = isSmoothing;
            IsInvertText = isInvertText;
            IsDotRemoval = isDotRemoval;
            IsLineRemoval = isLineRemoval;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Can flags: whether the save, insert, delete, rotate, flip, undo, clear and crop commands
        /// may run.
        /// </summary>
        public bool CanSaveCompositionDocument { get; set; }

        public bool CanSaveComposition { get; set; }

        public bool CanInsertSplitterPage { get; set; }

        public bool CanInsertBlankPage { get; set; }

        public bool CanDeleteBlankPages { get; set; }

        public bool CanRotatePagesCw { get; set; }

        public bool CanRotatePagesCcw { get; set; }

        public bool CanFlipPages { get; set; }

        public bool CanDeletePages { get; set; }

        public bool CanUndoDeletePages { get; set; }

        public bool CanClearComposition { get; set; }

        public bool CanCrop { get; set; }

        /// <summary>
        /// Is flags: the state of each named image processing option.
        /// </summary>
        public bool IsBinarization { get; set; }
        
        public bool IsOrientation { get; set; }

        public bool IsDeskew { get; set; }

        public bool IsDenoise { get; set; }

        public bool IsSmoothing { get; set; }

        public bool IsInvertText { get; set; }

        public bool IsDotRemoval { get; set; }
        public bool IsLineRemoval { get; set; }
        #endregion
    }
}
