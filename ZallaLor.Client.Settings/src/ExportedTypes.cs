using System;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows.Media;
using ZallaLor.Common;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Settings.ExceptionTypes;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Interfaces;
using Qualeto.CSCommon;
using System.Security;
using Braravik.Engine.Standard.Models;
using Qualeto.Types;
using Crypto = ZallaLor.Common.Crypto;

namespace ZallaLor.Client.Settings
{
    /// <summary>
    /// Class representing an QualetoTemplate in the QualetoTemplatesSettings class.
    /// </summary>
    public class QualetoTemplateBase
    {
        public QualetoTemplateBase()
        {
        }

        /// <summary>
        /// A copy of the template (none: an empty template), for a settings page that sets the members it shows on top.
        /// </summary>
        public QualetoTemplateBase(QualetoTemplateBase template)
        {
            foreach (var property in typeof(QualetoTemplateBase).GetProperties())
            {
                if (template != null && property.CanWrite)
                    property.SetValue(this, property.GetValue(template));
            }
        }

        /// <summary>
        /// Get or set if the original scanned file should also be uploaded together with the composite file(s)
        /// </summary>
        public bool UploadOriginalFile { get; set; }

        /// <summary>
        /// The output of the Qualeto templates settings page: all pages converted to PDF, the file-name mask and page
        /// number prefix, the output folders, and whether the network destination asks for its credentials.
        /// </summary>
        public bool ConvertAllToPdf { get; set; }
        public string OutputMask { get; set; }
        public string AppendPageNumberWithPrefix { get; set; }
        public string OutputDirectories { get; set; }
        public bool IsAuthenticationEnabled { get; set; }
        public bool FolderBrowserHasChanged { get; set; }

        /// <summary>
        /// The Qualeto user and the user's inbox the PDF and XML files are saved in.
        /// </summary>
        public string QualetoUserId { get; set; }
        public string QualetoPassword { get; set; }
        public bool SavePdfInUserInbox { get; set; }
        public bool SaveXmlInUserInbox { get; set; }

        /// <summary>
        /// Whether the files of the template are uploaded in the background (per upload target).
        /// </summary>
        public bool UploadInBackgroundFileAr { get; set; }
        public bool UploadInBackgroundFilePacs { get; set; }
        public bool UploadInBackgroundFileLau { get; set; }

        /// <summary>
        /// The quest values and workflow ids the template sets, and when (on validated and saved, only on saved, only on
        /// the first scan).
        /// </summary>
        public string QuestSelectedValue { get; set; }
        public string SavedValue { get; set; }
        public string ValidatedValue { get; set; }
        public bool UseQuestOnValidatedAndSaved { get; set; }
        public bool UseQuestOnlyOnSaved { get; set; }
        public bool UseQuestOnlyOnFirstScan { get; set; }
        public bool UseWorkflowIdOnValidatedAndSaved { get; set; }
        public bool UseWorkflowIdOnlyOnSaved { get; set; }
        public bool UseWorkflowIdOnlyOnFirstScan { get; set; }
        public bool UseLastResponseOnValidatedAndSave { get; set; }
        public bool UseWorkflowId1 { get; set; }
        public bool UseWorkflowId2 { get; set; }
        public bool UseWorkflowId3 { get; set; }
        public bool UseWorkflowId4 { get; set; }
        public string WorkflowId1Name { get; set; }
        public string WorkflowId2Name { get; set; }
        public string WorkflowId3Name { get; set; }
        public string WorkflowId4Name { get; set; }
        public string WorkflowId1QuestValue { get; set; }
        public string WorkflowId2QuestValue { get; set; }
        public string WorkflowId3QuestValue { get; set; }
        public string WorkflowId4QuestValue { get; set; }

        /// <summary>
        /// Get or set name of template.
        /// </summary>
        public string TemplateName { get; set; }

        /// <summary>
        /// Get or set displayname of template
        /// </summary>
        public string TemplateDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the image processing features chosen for this 
        /// template.
        /// </summary>
        /// <remarks>
        /// Each bit represents a single feature. Multiple features can be chosen at once.
        /// </remarks>
        public int ImageProcessingFeatures { get; set; }

        /// <summary>
        /// Get or set wether to enable dot removal in the chose template
        /// </summary>
        public bool DotRemoval { get; set; }

        /// <summary>
        /// Get or set wether to enable line removal in the chosen template
        /// </summary>
        public bool LineRemoval { get; set; }

        /// <summary>
        /// Get or set ocr language for the chosen template
        /// </summary>
        public string OcrLanguage { get; set; }

        /// <summary>
        /// Get or set line detection line type for the chosen template
        /// </summary>
        public int LdLineType { get; set; }

        /// <summary>
        /// Get or set line detection minimum height for the chosen template
        /// </summary>
        public int LdMinHeight { get; set; }

        /// <summary>
        /// Get or set line detection minimum length for the chosen template
        /// </summary>
        public int LdMinLength { get; set; }

        /// <summary>
        /// Get or set dot removal minimum width for the chosen template
        /// </summary>
        public int DrMinWidth { get; set; }

        /// <summary>
        /// Get or set dot removal maximum width for the chosen template
        /// </summary>
        public int DrMaxWidth { get; set; }

        /// <summary>
        /// Get or set dot removal minimum height for the chosen template
        /// </summary>
        public int DrMinHeight { get; set; }

        /// <summary>
        /// Get or set dot removal maximum height for the chosen template
        /// </summary>
        public int DrMaxHeight { get; set; }

        /// <summary>
        /// Get or set if the background is white in the chosen template, or not (e.g. black)
        /// </summary>
        public bool DrBackgroundWhite { get; set; }

        /// <summary>
        /// Get or set if the file system connector is to be enabled in the chosen template
        /// </summary>
        public bool FileSystemEnabled { get; set; }

        /// <summary>
        /// The connector (or file-system source) whose questions this template asks; empty for the server's own.
        /// </summary>
        public string ConnectorSource { get; set; }

        /// <summary>
        /// Get or set if the qualeto connectors are to be enabled in the chosen template
        /// </summary>
        public bool QualetoConnectorsEnabled { get; set; }

        /// <summary>
        /// Get or set if the SvServer is to be enabled in the chosen template
        /// </summary>
        public bool SvServerEnabled { get; set; }

        /// <summary>
        /// Gets or sets the save format for the output file(s)
        /// </summary>
        public SaveFormat OutputSaveFormat { get; set; }

        /// <summary>
        /// Gets or sets the Pdf/A conformance level. Not used if the OutputSaveFormat does not equal SaveFormat.PdfA
        /// </summary>
        public PdfAConformanceLevel OutputPdfAConformanceLevel { get; set; }

        /// <summary>
        /// Get or set if the chosen template's composition uploadd should be made in the background
        /// </summary>
        public CompositionUpload CompositionUpload { get; set; }

        /// <summary>
        /// Gets or sets the default folder path for the composition. Optional
        /// </summary>
        /// <remarks>Can be left empty</remarks>
        public string CompositionDefaultFolder { get; set; }

        /// <summary>
        /// Gets or sets the default folder path for the file system connector. Optional
        /// </summary>
        /// <remarks>Can be left empty</remarks>
        public string FileSystemDefaultFolder { get; set; }

        /// <summary>
        /// Gets or sets the username and password for the file system server with permissions to the <see cref="FileSystemDefaultFolder"/>
        /// </summary>
        public NetworkCredential FileSystemCredential { get; set; } = new NetworkCredential();

        /// <summary>
        /// Gets or sets an action that describes how ZallaLor will proceed in the case of an existing file name.
        /// </summary>
        public FileExistsAction FileExistsAction { get; set; }

        /// <summary>
        /// Gets or sets the prefix for the filename
        /// </summary>
        public string FileNamePrefix { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates wether image processing is enabled.
        /// </summary>
        /// <remarks>
        /// If this is false, then no image processing features will be enabled. 
        /// The <see cref="QualetoTemplateBase.ImageProcessingFeatures"/> property is not affected and can still contain features selected.
        /// </remarks>
        public bool ImageProcessingEnabled { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates if cleaning all questions in a answered template is allowed after uploading composite documents. 
        /// Note that some of the questions might effect the other connectors being used, should this be enabled.
        /// </summary>
        public bool ClearAnsweredTemplateQuestions { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates if cleaning all loaded scanned documents are allowed after uploading composite documents. 
        /// Note that some of the questions might effect the other connectors being used, should this be enabled.
        /// </summary>
        public bool ClearLoadedScannedDocuments { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates if deleting the uploaded documents automatically will noramlly be enabled or disabled
        /// </summary>
        public bool AutomaticallyDeleteUploadedDocuments { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates wether the upload screen will be hidden by default in the tekst-til-speech connector
        /// </summary>
        public bool HideUploadScreen { get; set; }

        /// <summary>
        /// Gets or sets the default composition save option available in the lower left corner in the upload screen. True will enable "Oppretta skriftlig versjon", false will enable "Kun opprette tale"
        /// </summary>
        public bool DefaultCompositionSaveOption { get; set; }

        /// <summary>
        /// Gets or sets the unique instanceGUID
        /// </summary>
        public string InstanceGUID { get; set; }

        /// <summary>
        /// Get the expression items created with the masker, used by the AOS Connector.
        /// </summary>
        public ObservableCollection<ExpressionItem> MaskExpressionItems { get; set; }

        /// <summary>
        /// Get the expression items created with the highlighter, used by the AOS Connector
        /// </summary>
        public ObservableCollection<ExpressionItem> HighlightExpressionItems { get; set; }

        /// <summary>
        /// Gets the color of the highlighting information
        /// </summary>
        public Color HighlightColor { get; set; }

        /// <summary>
        /// Gets or sets if the template can be used; image processing runs only for an enabled template
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets if the cloud server reports the template as offline
        /// </summary>
        public bool IsOffline { get; set; }

        /// <summary>
        /// Gets or sets if the template is public; documents sent with a public template are removed afterwards
        /// </summary>
        public bool IsPublic { get; set; }

        /// <summary>
        /// Gets or sets if the template is a pro template (the workspace then follows the web service)
        /// </summary>
        public bool IsPro { get; set; }

        /// <summary>
        /// Gets or sets the number of pages a document of the template has
        /// </summary>
        public int NumberOfPages { get; set; }

        /// <summary>
        /// Gets or sets the colour the masks are drawn in
        /// </summary>
        public Color ObfuscationColor { get; set; }

        /// <summary>
        /// Gets or sets if masking is enabled, and the image processing feature (a value of ImageProcessingFeatures) it runs as
        /// </summary>
        public bool ObfuscationMaskIsEnabled { get; set; }
        public int ObfuscationMaskMode { get; set; }

        /// <summary>
        /// Gets or sets if highlighting is enabled
        /// </summary>
        public bool HighlightsIsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the database and its index field the upload's file names are formed from
        /// </summary>
        public string UploadDbName { get; set; }
        public string UploadTableIndexField { get; set; }
    }

    /// <summary>
    /// Class representing the Qualeto.xml settings file.
    /// </summary>
    public partial class QualetoTemplatesSettings : VersionXmlContainerBase, IQualetoTemplatesSettings, ISettings
    {
        #region Private members
        /// <summary>
        /// Created lazily in Save and used there only to encrypt the file-system user name and
        /// password of each template.
        /// </summary>
        private Crypto _crypto;
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the template collection.
        /// </summary>
        public ObservableCollection<QualetoTemplateBase> QualetoTemplates { get; set; }

        /// <summary>
        /// Gets or sets the selected template.
        /// </summary>
        public QualetoTemplateBase SelectedTemplate { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates of the AOS Connector should be executed synchronously or asynchronously
        /// </summary>
        public bool UploadInBackground { get; set; }

        /// <summary>
        /// Gets or sets the performance of the Braravik Conversion Engine
        /// </summary>
        public int BraravikEnginePerformance { get; set; }

        /// <summary>
        /// Gets or sets the number of worker threads of the engine's document processor
        /// </summary>
        public int NoOfThreads { get; set; } = 1;

        /// <summary>
        /// Gets or sets a flag that indicates if the screen of the documents uploading in the background is shown
        /// </summary>
        public bool ShowDocumentsUploadingScreen { get; set; }

        /// <summary>
        /// Gets the default template name in zallalor to preserve consistency.
        /// </summary>
        public static string DefaultTemplateName { get { return "STANDARD"; } }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="QualetoTemplatesSettings"/> class.
        /// Defaults a new instance of the Qualeto.xml settingsfile.
        /// </summary>
        public QualetoTemplatesSettings() : this(new XElement("aivikatemplates"))
        {
            // The delegated constructor runs first, so this assignment replaces any version it
            // set.
            Version = Constants.QualetoTemplatesSettings.CurrentVersion;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QualetoTemplatesSettings"/> class.
        /// </summary>
        /// <param name="qualetoTemplatesSettings">An existing QualetoTemplatesSettings instance to use as the base for the new one.</param>
        public QualetoTemplatesSettings(IQualetoTemplatesSettings qualetoTemplatesSettings)
            : this(new XElement("aivikatemplates"))
        {
            // Set version
            Version = Constants.QualetoTemplatesSettings.CurrentVersion;

            // This shares the caller's collection instead of copying it, so changes made through
            // either instance show up in both.
            QualetoTemplates = qualetoTemplatesSettings.QualetoTemplates;
        }

        /// <summary>
        /// Builds the built-in template named DefaultTemplateName. Every reference-type member gets
        /// a non-null value, because Save reads FileSystemCredential.UserName and the expression
        /// collections of each template.
        /// </summary>
        private static QualetoTemplateBase GetDefaultTemplate()
        {
            var defaultTemplate = new QualetoTemplateBase();

            defaultTemplate.UploadOriginalFile = false;
            defaultTemplate.TemplateName = DefaultTemplateName;
            defaultTemplate.TemplateDisplayName = "Skanner-Vision-Standard";
            // The property holds a bit set, so None is stored as its int value, with no feature
            // bits set.
            defaultTemplate.ImageProcessingFeatures = (int)default(ImageProcessingFeatures);
            defaultTemplate.DotRemoval = false;
            defaultTemplate.LineRemoval = false;
            defaultTemplate.OcrLanguage = "nor";
            defaultTemplate.LdLineType = 1;
            defaultTemplate.LdMinHeight = 2;
            defaultTemplate.LdMinLength = 50;
            defaultTemplate.DrMinWidth = 5;
            defaultTemplate.DrMaxWidth = 30;
            defaultTemplate.DrMinHeight = 5;
            defaultTemplate.DrMaxHeight = 30;
            defaultTemplate.DrBackgroundWhite = false;
            defaultTemplate.FileSystemEnabled = false;
            defaultTemplate.QualetoConnectorsEnabled = false;

            // SvServer is the only connector on by default. The file system and Qualeto
            // connectors stay off.
            defaultTemplate.SvServerEnabled = true;

            defaultTemplate.OutputSaveFormat = SaveFormat.Pdf;
            // Set to a defined level even though it only matters when the save format is PdfA.
            defaultTemplate.OutputPdfAConformanceLevel = PdfAConformanceLevel.None;

            defaultTemplate.CompositionUpload = CompositionUpload.CompositionAndQuestionnaire;
            defaultTemplate.CompositionDefaultFolder = string.Empty;
            defaultTemplate.FileSystemDefaultFolder = string.Empty;
            // An empty credential rather than null, because Save reads UserName and Password from
            // it for every template.
            defaultTemplate.FileSystemCredential = new NetworkCredential();
            defaultTemplate.FileExistsAction = FileExistsAction.AutoGenerateFileName;
            defaultTemplate.FileNamePrefix = string.Empty;

            // Processing is enabled, but with no feature bits set, no feature takes effect until
            // some are selected.
            defaultTemplate.ImageProcessingEnabled = true;
            defaultTemplate.ClearLoadedScannedDocuments = true;
            defaultTemplate.ClearAnsweredTemplateQuestions = true;
            defaultTemplate.AutomaticallyDeleteUploadedDocuments = true;
            defaultTemplate.HideUploadScreen = true;
            defaultTemplate.DefaultCompositionSaveOption = false;
            defaultTemplate.InstanceGUID = string.Empty;

            defaultTemplate.MaskExpressionItems = new ObservableCollection<ExpressionItem>();
            defaultTemplate.HighlightExpressionItems = new ObservableCollection<ExpressionItem>();
            // Only the R, G and B channels are saved, so alpha is not persisted.
            defaultTemplate.HighlightColor = Colors.Blue;

            return defaultTemplate;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Saves the changes back to the Qualeto.xml file.
        /// </summary>
        public void Save()
        {
            // The key is set before any credential is encrypted further down in this method.
            if (_crypto == null)
            {
                _crypto = new Crypto();
                _crypto.SetKeyFromString(Constants.SecretKey, true);
            }

            var root = RootElement;
            if (root != null)
            {
                root.ModifyDateTimeIfEquiped();
            }

            // Set is called with an empty value before the two child elements below are appended
            // to the same aivikatemplates element.
            XElementBase.Set<char>(root, "aivikatemplates", "uploadinbackground", string.Empty);

            var node = root.Element("aivikatemplates");
            // Values use XElement's default text form, e.g. True for a bool and 8 for an int.
            node.Add(new XElement("uploadinbackground", UploadInBackground));
            node.Add(new XElement("effluxengineperformance", BraravikEnginePerformance));

            var templatesNode = root.Element("aivikatemplates");

            // Writes one templates element per template, in collection order. An empty collection
            // writes none.
            foreach (QualetoTemplateBase template in QualetoTemplates)
            {
                // Enums are stored as their int values through Convert.ToInt32, so reordering enum
                // members changes what saved files mean. TemplateDisplayName is not among the
                // written fields. Credentials are written encrypted with _crypto.
                XElement templateNode = new XElement("templates",
                    new XElement("templatename", template.TemplateName),
                    new XElement("uploadoriginalfile", template.UploadOriginalFile),
                    new XElement("imageprocessingfeatures", template.ImageProcessingFeatures),
                    new XElement("dotremoval", template.DotRemoval),
                    new XElement("lineremoval", template.LineRemoval),
                    new XElement("ocrlanguage", template.OcrLanguage),
                    new XElement("ldtype", template.LdLineType),
                    new XElement("ldminheight", template.LdMinHeight),
                    new XElement("ldminlength", template.LdMinLength),
                    new XElement("drminwidth", template.DrMinWidth),
                    new XElement("drmaxwidth", template.DrMaxWidth),
                    new XElement("drminheight", template.DrMinHeight),
                    new XElement("drmaxheight", template.DrMaxHeight),
                    new XElement("drbackgroundwhite", template.DrBackgroundWhite),
                    new XElement("filesystemenabled", template.FileSystemEnabled),
                    new XElement("aivikaconnectorsenabled", template.QualetoConnectorsEnabled),
                    new XElement("svserverenabled", template.SvServerEnabled),
                    new XElement("outputsaveformat", Convert.ToInt32(template.OutputSaveFormat)),
                    new XElement("outputpdfaconformancelevel", Convert.ToInt32(template.OutputPdfAConformanceLevel)),
                    new XElement("compositionupload", Convert.ToInt32(template.CompositionUpload)),
                    new XElement("compositiondefaultfolder", template.CompositionDefaultFolder),
                    new XElement("filesystemdefaultfolder", template.FileSystemDefaultFolder),
                    new XElement("filesystemcredentialsusername", _crypto.EncryptString(template.FileSystemCredential.UserName)),
                    new XElement("filesystemcredentialspassword", _crypto.EncryptString(template.FileSystemCredential.Password)),
                    new XElement("fileexistsaction", Convert.ToInt32(template.FileExistsAction)),
                    new XElement("filenameprefix", template.FileNamePrefix),
                    new XElement("imageprocessingenabled", template.ImageProcessingEnabled),
                    new XElement("clearanswers", template.ClearAnsweredTemplateQuestions),
                    new XElement("clearscanneddocuments", template.ClearLoadedScannedDocuments),
                    new XElement("deleteuploadeddocuments", template.AutomaticallyDeleteUploadedDocuments),
                    new XElement("hideuploadscreen", template.HideUploadScreen),
                    new XElement("defaultcompositionsaveoption", template.DefaultCompositionSaveOption),
                    new XElement("instanceguid", template.InstanceGUID),
                    new XElement("highlightcolorr", template.HighlightColor.R),
                    new XElement("highlightcolorg", template.HighlightColor.G),
                    new XElement("highlightcolorb", template.HighlightColor.B)
                    );

                // The wrapper is added only when the collection is non-null. A null collection
                // writes no element, and an empty one writes an empty wrapper.
                var maskExpressionItemsNode = new XElement("maskexpressionitems");
                if (template.MaskExpressionItems != null)
                {
                    foreach (ExpressionItem item in template.MaskExpressionItems)
                    {
                        XElement maskExpressionItemNode = new XElement("maskexpressionitem",
                            new XElement("description", item.Description),
                            new XElement("content", item.Content),
                            new XElement("isregex", item.IsRegex));

                        maskExpressionItemsNode.Add(maskExpressionItemNode);
                    }

                    templateNode.Add(maskExpressionItemsNode);
                }

                var highlightExpressionItemsNode = new XElement("highlightexpressionitems");
                if (template.HighlightExpressionItems != null)
                {
                    foreach (ExpressionItem item in template.HighlightExpressionItems)
                    {
                        // Highlight items use the same element name and child layout as mask
                        // items. Only the wrapper element tells the two lists apart.
                        XElement highlightExpressionItemNode = new XElement("maskexpressionitem",
                            new XElement("description", item.Description),
                            new XElement("content", item.Content),
                            new XElement("isregex", item.IsRegex));

                        highlightExpressionItemsNode.Add(highlightExpressionItemNode);
                    }
                    templateNode.Add(highlightExpressionItemsNode);
                }

                // Appended to the aivikatemplates element fetched before the loop.
                templatesNode.Add(templateNode);
            }
        }
        #endregion
    }
}
