/*
 * Loads the template settings from the XML that Save writes. Each "templates" element becomes one
 * QualetoTemplateBase, and its mask and highlight expression lists are read from their wrapper
 * elements. Stored file-system credentials are decrypted with the same crypto key Save uses. A
 * missing "aivikatemplates" element gives a single default template instead.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows.Media;
using System.Xml.Linq;
using Braravik.Engine.Standard.Models;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Common;
using Crypto = ZallaLor.Common.Crypto;

namespace ZallaLor.Client.Settings
{
    /// <summary>
    /// The loading half of QualetoTemplatesSettings: reads back what Save writes.
    /// </summary>
    public partial class QualetoTemplatesSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QualetoTemplatesSettings"/> class from its root element.
        /// A root without templates gets the default template; credentials are decrypted with the key Save uses.
        /// </summary>
        /// <param name="root">The root element providing the xml base to use as this configuration file.</param>
        public QualetoTemplatesSettings(XElement root) : base(root)
        {
            // Set before the null check, so even an instance built without a root has its root
            // name.
            RootName = "aivikatemplates";

            if (RootElement == null)
            {
                // On this early return, Version, _crypto and QualetoTemplates are not set here.
                return;
            }

            // The current version is assigned, not the one stored in the file. A file written by
            // an older version is read with the same keys.
            Version = Constants.QualetoTemplatesSettings.CurrentVersion;

            _crypto = new Crypto();
            // The key must match the one Save encrypts with. Otherwise the credentials cannot be
            // read back.
            _crypto.SetKeyFromString(Constants.SecretKey, true);

            QualetoTemplates = new ObservableCollection<QualetoTemplateBase>();

            var node = XElementBase.GetElement(root, "aivikatemplates");
            if (node == null)
            {
                // Only a missing "aivikatemplates" element adds the default template. If the
                // element is present but has no "templates" children, the collection is left empty
                // instead.
                QualetoTemplates.Add(GetDefaultTemplate());
                return;
            }

            // Both options keep their defaults when the file stores no value for them. The engine
            // performance key is "effluxengineperformance" and does not follow the property name.
            UploadInBackground = XElementBase.GetValue(node, "uploadinbackground", false);
            BraravikEnginePerformance = XElementBase.GetValue(node, "effluxengineperformance", 0);

            // One template is created per "templates" element, in document order. The order of the
            // collection follows the order of the file.
            foreach (var templateNode in node.Elements("templates"))
            {
                // Enum fields are cast from stored integers without range checks. The credentials
                // are decrypted with the "aes" mode. Each highlight colour component is cast to
                // byte without a check, so a stored 300 becomes 44, and missing components are 0,
                // which gives black.
                QualetoTemplates.Add(new QualetoTemplateBase()
                {
                    TemplateName = XElementBase.GetValue(templateNode, "templatename"),
                    UploadOriginalFile = XElementBase.GetValue(templateNode, "uploadoriginalfile", false),
                    ImageProcessingFeatures = XElementBase.GetValue(templateNode, "imageprocessingfeatures", 0),
                    DotRemoval = XElementBase.GetValue(templateNode, "dotremoval", false),
                    LineRemoval = XElementBase.GetValue(templateNode, "lineremoval", false),
                    OcrLanguage = XElementBase.GetValue(templateNode, "ocrlanguage"),
                    LdLineType = XElementBase.GetValue(templateNode, "ldtype", 0),
                    LdMinHeight = XElementBase.GetValue(templateNode, "ldminheight", 0),
                    LdMinLength = XElementBase.GetValue(templateNode, "ldminlength", 0),
                    DrMinWidth = XElementBase.GetValue(templateNode, "drminwidth", 0),
                    DrMaxWidth = XElementBase.GetValue(templateNode, "drmaxwidth", 0),
                    DrMinHeight = XElementBase.GetValue(templateNode, "drminheight", 0),
                    DrMaxHeight = XElementBase.GetValue(templateNode, "drmaxheight", 0),
                    DrBackgroundWhite = XElementBase.GetValue(templateNode, "drbackgroundwhite", false),
                    FileSystemEnabled = XElementBase.GetValue(templateNode, "filesystemenabled", false),
                    QualetoConnectorsEnabled = XElementBase.GetValue(templateNode, "aivikaconnectorsenabled", false),
                    SvServerEnabled = XElementBase.GetValue(templateNode, "svserverenabled", false),
                    OutputSaveFormat = (SaveFormat)XElementBase.GetValue(templateNode, "outputsaveformat", 0),
                    OutputPdfAConformanceLevel = (PdfAConformanceLevel)XElementBase.GetValue(templateNode, "outputpdfaconformancelevel", 0),
                    CompositionUpload = (CompositionUpload)XElementBase.GetValue(templateNode, "compositionupload", 0),
                    CompositionDefaultFolder = XElementBase.GetValue(templateNode, "compositiondefaultfolder"),
                    FileSystemDefaultFolder = XElementBase.GetValue(templateNode, "filesystemdefaultfolder"),
                    FileSystemCredential = new NetworkCredential(
                        _crypto.ToUnsecureString(XElementBase.GetValue(templateNode, "filesystemcredentialsusername"), "aes"),
                        _crypto.ToUnsecureString(XElementBase.GetValue(templateNode, "filesystemcredentialspassword"), "aes")),
                    FileExistsAction = (FileExistsAction)XElementBase.GetValue(templateNode, "fileexistsaction", 0),
                    FileNamePrefix = XElementBase.GetValue(templateNode, "filenameprefix"),
                    ImageProcessingEnabled = XElementBase.GetValue(templateNode, "imageprocessingenabled", false),
                    ClearAnsweredTemplateQuestions = XElementBase.GetValue(templateNode, "clearanswers", false),
                    ClearLoadedScannedDocuments = XElementBase.GetValue(templateNode, "clearscanneddocuments", false),
                    AutomaticallyDeleteUploadedDocuments = XElementBase.GetValue(templateNode, "deleteuploadeddocuments", false),
                    HideUploadScreen = XElementBase.GetValue(templateNode, "hideuploadscreen", false),
                    DefaultCompositionSaveOption = XElementBase.GetValue(templateNode, "defaultcompositionsaveoption", false),
                    InstanceGUID = XElementBase.GetValue(templateNode, "instanceguid"),
                    MaskExpressionItems = GetExpressionItems(templateNode.Element("maskexpressionitems")),
                    HighlightExpressionItems = GetExpressionItems(templateNode.Element("highlightexpressionitems")),
                    HighlightColor = Color.FromRgb(
                        (byte)XElementBase.GetValue(templateNode, "highlightcolorr", 0),
                        (byte)XElementBase.GetValue(templateNode, "highlightcolorg", 0),
                        (byte)XElementBase.GetValue(templateNode, "highlightcolorb", 0))
                });
            }
        }

        /// <summary>
        /// The items under a mask or highlight wrapper element; null when the wrapper is missing, as Save writes none
        /// for a null collection.
        /// </summary>
        private static ObservableCollection<ExpressionItem> GetExpressionItems(XElement itemsNode)
        {
            // A missing wrapper gives null. A wrapper with no items gives an empty collection. The
            // two stay distinct through a save and a reload.
            if (itemsNode == null)
            {
                return null;
            }

            // Both mask and highlight wrappers hold "maskexpressionitem" children, so highlight
            // items are stored under that element name too.
            return new ObservableCollection<ExpressionItem>(itemsNode.Elements("maskexpressionitem").Select(item => new ExpressionItem()
            {
                Description = XElementBase.GetValue(item, "description"),
                Content = XElementBase.GetValue(item, "content"),
                IsRegex = XElementBase.GetValue(item, "isregex", false)
            }));
        }
    }
}
