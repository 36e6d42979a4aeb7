/*
 * Reads the capture pack options from an XML root and writes them back to it, beside the
 * InputSettings options it inherits. Every option has a key of its own. The constructor and Save
 * use the same keys, so saving and then loading restores each value. Enum options are stored as
 * integers. Hot folder options come in three slots, whose keys end in nothing, "2" and "3".
 */
using System.Xml.Linq;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;

namespace ZallaLor.Client.Settings
{
    /// <summary>
    /// Holds the capture pack options (upload, composition, hot folder slots) beside the scanner options of
    /// InputSettings, which it shares, in an "inputsettings" XML element of its own file.
    /// </summary>
    public class CapturePackSettings : InputSettings, ICapturePackSettings
    {
        /// <summary>
        /// Chains to the XElement constructor with an empty "inputsettings" element. Every option
        /// is therefore read from nothing and falls back to its default. Version is set afterwards,
        /// so the chained constructor cannot overwrite it.
        /// </summary>
        public CapturePackSettings() : this(new XElement("inputsettings"))
        {
            Version = "1.0";
        }

        public CapturePackSettings(XElement root) : base(root)
        {
            // With no root element, the constructor stops here. The options keep their type
            // defaults: false, 0 and null.
            if (RootElement == null)
                return;

            // The stored integer is cast straight to the enum. C# does not check the range, so a
            // value that names no member is kept as it is. If the key is missing, the default 0 is
            // used.
            CapturePackType = (CapturePackType)Element("capturepacktype", 0);
            ClearAnsweredQuestions = GetValue("clearansweredquestions", false);
            ClearLoadedScannedDocuments = GetValue("clearloadedscanneddocuments", false);
            AutoLoadFolderEnabled = GetValue("autoloadfolderenabled", false);
            // Slot 2 and slot 3 copy slot 1 with the suffixes "2" and "3". A new per-slot option
            // needs all three keys here and in Save.
            AutoLoadFolderEnabled2 = GetValue("autoloadfolderenabled2", false);
            AutoLoadFolderEnabled3 = GetValue("autoloadfolderenabled3", false);
            AutoLoadExistingDocuments = GetValue("autoloadexistingdocuments", false);
            AutoLoadExistingDocuments2 = GetValue("autoloadexistingdocuments2", false);
            AutoLoadExistingDocuments3 = GetValue("autoloadexistingdocuments3", false);
            // The key differs from the property name. Renaming the key would stop existing files
            // from loading this value.
            DeleteDocumentFromHotFolderWhenRemoved = GetValue("deletedocumentfromhotfolder", false);
            DeleteDocumentFromHotFolderWhenRemoved2 = GetValue("deletedocumentfromhotfolder2", false);
            DeleteDocumentFromHotFolderWhenRemoved3 = GetValue("deletedocumentfromhotfolder3", false);
            AutoLoadFolder = Element("autoloadfolder");
            AutoLoadFolder2 = Element("autoloadfolder2");
            AutoLoadFolder3 = Element("autoloadfolder3");
            CompositionDefaultFolder = Element("compositiondefaultfolder");
            AutoLoadFilter = Element("autoloadfilter");
            AutoLoadFilter2 = Element("autoloadfilter2");
            AutoLoadFilter3 = Element("autoloadfilter3");
            ShellUploadCompleteOption = (ShellUploadCompleteOption)Element("shelluploadcompleteoption", 0);
            // The property is AutoSelectedLastTemplate, but the key is "autoselectlasttemplate".
            // Save writes the same key.
            AutoSelectedLastTemplate = GetValue("autoselectlasttemplate", false);
            AutoDeleteUploadedDocuments = GetValue("autodeleteuploadeddocuments", false);
            HideUploadScreen = GetValue("hideuploadscreen", false);
            LastTemplateGuid = Element("lasttemplateguid");
            CompositionUploadSettingValue = (CompositionUpload)Element("compositionupload", 0);
            SaveFormatSettingValue = (SaveFormat)Element("saveformat", 0);
        }

        /// <summary>
        /// The "new" keyword hides InputSettings.Save instead of overriding it. A call made through
        /// an InputSettings reference runs only the base Save and skips the options below. The base
        /// options are written first, then this class's options are set on the same root.
        /// </summary>
        public new void Save()
        {
            base.Save();
            // Enums are written as their integer values, which the constructor casts back. For
            // example, an option stored as 2 is read back as the enum member with the value 2.
            Set("capturepacktype", (int)CapturePackType);
            Set("clearansweredquestions", ClearAnsweredQuestions);
            Set("clearloadedscanneddocuments", ClearLoadedScannedDocuments);
            Set("autoloadfolderenabled", AutoLoadFolderEnabled);
            Set("autoloadfolderenabled2", AutoLoadFolderEnabled2);
            Set("autoloadfolderenabled3", AutoLoadFolderEnabled3);
            Set("autoloadexistingdocuments", AutoLoadExistingDocuments);
            Set("autoloadexistingdocuments2", AutoLoadExistingDocuments2);
            Set("autoloadexistingdocuments3", AutoLoadExistingDocuments3);
            Set("deletedocumentfromhotfolder", DeleteDocumentFromHotFolderWhenRemoved);
            Set("deletedocumentfromhotfolder2", DeleteDocumentFromHotFolderWhenRemoved2);
            Set("deletedocumentfromhotfolder3", DeleteDocumentFromHotFolderWhenRemoved3);
            Set("autoloadfolder", AutoLoadFolder);
            Set("autoloadfolder2", AutoLoadFolder2);
            Set("autoloadfolder3", AutoLoadFolder3);
            Set("compositiondefaultfolder", CompositionDefaultFolder);
            Set("autoloadfilter", AutoLoadFilter);
            Set("autoloadfilter2", AutoLoadFilter2);
            Set("autoloadfilter3", AutoLoadFilter3);
            // Every key written here matches the one the constructor reads. A key changed in one
            // place but not the other loses that option on the next load.
            Set("shelluploadcompleteoption", (int)ShellUploadCompleteOption);
            Set("autoselectlasttemplate", AutoSelectedLastTemplate);
            Set("autodeleteuploadeddocuments", AutoDeleteUploadedDocuments);
            Set("hideuploadscreen", HideUploadScreen);
            Set("lasttemplateguid", LastTemplateGuid);
            Set("compositionupload", (int)CompositionUploadSettingValue);
            Set("saveformat", (int)SaveFormatSettingValue);
        }

        public CapturePackType CapturePackType { get; set; }
        public bool ClearAnsweredQuestions { get; set; }
        public bool ClearLoadedScannedDocuments { get; set; }
        public bool AutoLoadFolderEnabled { get; set; }
        public bool AutoLoadFolderEnabled2 { get; set; }
        public bool AutoLoadFolderEnabled3 { get; set; }
        public bool AutoLoadExistingDocuments { get; set; }
        public bool AutoLoadExistingDocuments2 { get; set; }
        public bool AutoLoadExistingDocuments3 { get; set; }
        public bool DeleteDocumentFromHotFolderWhenRemoved { get; set; }
        public bool DeleteDocumentFromHotFolderWhenRemoved2 { get; set; }
        public bool DeleteDocumentFromHotFolderWhenRemoved3 { get; set; }
        public string AutoLoadFolder { get; set; }
        public string AutoLoadFolder2 { get; set; }
        public string AutoLoadFolder3 { get; set; }
        public string CompositionDefaultFolder { get; set; }
        public string AutoLoadFilter { get; set; }
        public string AutoLoadFilter2 { get; set; }
        public string AutoLoadFilter3 { get; set; }
        public ShellUploadCompleteOption ShellUploadCompleteOption { get; set; }
        public bool AutoSelectedLastTemplate { get; set; }
        public bool AutoDeleteUploadedDocuments { get; set; }
        public bool HideUploadScreen { get; set; }
        public string LastTemplateGuid { get; set; }
        public CompositionUpload CompositionUploadSettingValue { get; set; }
        public SaveFormat SaveFormatSettingValue { get; set; }
    }
}
