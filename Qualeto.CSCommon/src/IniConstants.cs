namespace Qualeto.CSCommon
{
    /// <summary>
    /// Holds only the names of sections and keys used in form templates and device configuration
    /// files, so changing a value breaks reading of every file already written with the old name.
    /// </summary>
    public class IniConstants
    {
        /// <summary>
        /// Section starts with general options.
        /// Following options should be present in this section:
        /// - OUTPUT FORMAT (pdf, tiff, xps)
        /// - TEMPLATE ID (guid) !!! not to bi used for new forms !!!, unique form identifier
        /// - PRECONDITION (true/false) - if true, form will be allowed only for logged in users
        /// - GUID (guid), new method to identify forms, if entry missing, version is now used for identification of forms
        /// </summary>
        public const string GeneralSection = "GENERAL"; // + Capture Section

        /// <summary>
        /// Not used back to 20130124.
        /// Section Single Sign-On used for login to form process.
        /// Following options should be present in this section:
        /// - PROVIDER (server/active directory/maxio access server)
        /// - server address (ip or dns)
        /// - UserID (name)
        /// - password
        /// </summary>
        public const string SsoSection = "SSO";

        /// <summary>
        /// Not used back to 20130124.
        /// Section SMTP for Server Notifications.
        /// Following options should be present in this section:
        /// - ENABLE SERVER NOTIFICATIONS (SMTPAdd,SMTPPort, Sender, ErrorAdd, SMTPAuth)
        /// - SMTPAuth 1 – with Auth, 0 - without  Auth
        /// </summary>
        public const string SmtpSection = "SMTP";

        /// <summary>
        /// Name of the section that holds OCR settings.
        /// </summary>
        public const string OcrSection = "OCR";

        /// <summary>
        /// Section CAPTURE0 - metadata for Network Folder.
        /// </summary>
        public const string Capture0Section = "CAPTURE0";
        /// <summary>
        /// Section CAPTURE1 - metadata for Email.
        /// </summary>
        public const string Capture1Section = "CAPTURE1";
        /// <summary>
        /// Section CAPTURE2 - metadata for Fax.
        /// </summary>
        public const string Capture2Section = "CAPTURE2";
        /// <summary>
        /// Section CAPTURE3 - metadata for IT Tools.
        /// </summary>
        public const string Capture3Section = "CAPTURE3";

        /// <summary>
        /// Section QUESTIONS lists section numbers in 
        /// randomly orderered list.
        /// This section is deprecated, but still works.
        /// New form designer will generate form with 
        /// item numbers in the section itself.
        /// </summary>
        public const string QuestionsSection = "QUESTIONS";

        /// <summary>
        /// The name of the section that lists all guids of global sections.
        /// </summary>
        public const string GlobalQuestionsSection = "GQUESTIONS";

        /// <summary>
        /// Prefix for top section number.
        /// Sections are numbered from 1.
        /// </summary>
        public const string QuestionSectionPrefix = "QST";

        /// <summary>
        /// Prefix for global sections.
        /// Global sections must have a unique GUID.
        /// </summary>
        public const string GlobalQuestionSectionPrefix = "GMQST";

        /// <summary>
        /// Not used. OUTPUT FORMAT can be specified in 
        /// GENERAL section.
        /// </summary>
        public const string OutputFormatSection = "OUTPUTFORMAT";

        /// <summary>
        /// Section that contains device's network interface
        /// settings
        /// </summary>
        public const string NetworkSection = "Network";
        /// <summary>
        /// Contains language code corresponding to iso language code.
        /// Example:
        ///   ENU - US English
        ///   ENG - GB English
        /// </summary>
        public const string LanguageKey = "Language";
        /// <summary>
        /// Contains form status - Active, Inactive, Default
        /// </summary>
        public const string StatusKey = "Status";
        /// <summary>
        /// Contains template guid
        /// </summary>
        public const string GuidKey = "GUID";
        /// <summary>
        /// Contains number of questions in QUESTION section
        /// </summary>
        public const string CountKey = "Count";
        /// <summary>
        /// Contains form version
        /// </summary>
        public const string VersionKey = "TemplateVersion";
        /// <summary>
        /// Contains template guid
        /// </summary>
        public const string TemplateIdKey = "TemplateID";
        /// <summary>
        /// Contains template name
        /// </summary>
        public const string TemplateNameKey = "TemplateName";
        /// <summary>
        /// Contains template description
        /// </summary>
        public const string DescriptionKey = "Description";
        /// <summary>
        /// Key name for the bypass-processing option; the value is read and interpreted elsewhere.
        /// </summary>
        public const string BypassProcessingKey = "BypassProcessing";
        /// <summary>
        /// Contains tooltip displayed where form is rejected.
        /// </summary>
        public const string RejectionKey = "Rejection";
        /// <summary>
        /// Contains attachment (in WPF.XAML format) that is used
        /// as icon.
        /// </summary>
        public const string IconKey = "Icon";
        /// <summary>
        /// Key name for a fixed time value; the unit and meaning are set by the code that reads it.
        /// </summary>
        public const string FixedTimeKey = "FixedTime";
        /// <summary>
        /// Key name for a processing time value; the unit and meaning are set by the code that
        /// reads it.
        /// </summary>
        public const string ProcessingTimeKey = "ProcessingTime";
        /// <summary>
        /// Resolution used when PDF is loaded for images conversion
        /// (low loads faster).
        /// </summary>
        public const string PdfLoadResolutionKey = "PdfLoadResolution";
        /// <summary>
        /// Recursive folder capturing used in Network capture or Fax.
        /// </summary>
        public const string SubFoldersKey = "SubFolders";
        /// <summary>
        /// Contains folder path.
        /// </summary>
        public const string FolderKey = "Folder";//from retail=Folder & from multi it is FolderPath
        /// <summary>
        /// Contains username. Used for SSO and SMTP.
        /// </summary>
        public const string UsernameKey = "Username";
        /// <summary>
        /// Contains userEmail.
        /// </summary>
        public const string UseremailKey = "Useremail";
        /// <summary>
        /// Contains userhomefolder.
        /// </summary>
        public const string UserhomefolderKey = "Userhomefolder";
        /// <summary>
        /// Contains password.
        /// </summary>
        public const string PasswordKey = "Password";
        /// <summary>
        /// Contains IP or DNS name.
        /// </summary>
        public const string AddressKey = "Address";
        /// <summary>
        /// Contains port number.
        /// </summary>
        public const string PortKey = "Port";

        /// <summary>
        /// Contains port number for Equitrac notifier service.
        /// </summary>
        public const string EquitracNotifierPortKey = "EqnPort";
        /// <summary>
        /// Contains min logged in time for Equitrac notifier service.
        /// Warning! This value is stored in 100ms unit.
        /// </summary>
        public const string EquitracNotifierMinLoggedInTimeKey = "EqnMinLoggedInTime";

        /// <summary>
        /// Given in the 100 ms unit of EqnMinLoggedInTime, so 1000 × 100 ms = 100 seconds. A value
        /// in seconds would have to be multiplied by 10 before it is stored.
        /// </summary>
        public const int DefaultEquitracMinLoggedInTime = 1000; //100 seconds

        /// <summary>
        /// 0 - none, 1 - use SSO username
        /// </summary>
        public const string AuthenticationKey = "Authentication";
        /// <summary>
        /// Used to email picklists.
        /// </summary>
        public const string UserEmailsOnlyKey = "UsersCheck"; //Picklist from Users and/or Emails only used in Multi FF and Multi Workflow
        /// <summary>
        /// Empty mailbox option.
        /// 0 - read all emails
        /// 1 - empty mailbox after reading
        /// 5 - empty mailbox after reading + empty deleted items
        /// </summary>
        public const string DeleteEmailsKey = "EmptyMB"; //1 = Empty from Mailbox,2 = Empty from Deleted
        /// <summary>
        /// Contains SectionNumber or GUID of picklist to be used.
        /// Unique SectionNumber must be generated for 
        /// added form sections. 
        /// Temporary approach to generating GUIDs was added 20220129.
        /// </summary>
        public const string PicklistKey = "Picklist";
        /// <summary>
        /// Contains unique identifier of picklist section.
        /// Integer is used in old designer version (prior to 
        /// version 6.2).
        /// GUID is used in newer versions.
        /// Temporary approach to generating GUIDs was added 20220129.
        /// </summary>
        public const string PicklistIdKey = "PicklistID";
        /// <summary>
        /// Contains picklist name.
        /// </summary>
        public const string PicklistNameKey = "PicklistName";
        /// <summary>
        /// Contains pipe-separated list of values.
        /// </summary>
        public const string ItemsKey = "Items";
        /// <summary>
        /// Contains zero-based default item number.
        /// </summary>
        public const string DefaultKey = "Default";
        /// <summary>
        /// Contains true or false that tells if 
        /// items list should be hidden once default value
        /// is selected.
        /// </summary>
        public const string HideDefaultKey = "HideDefault";
        /// <summary>
        /// Section number <int>, previously contained VariableSectionNumber ("VariableSection")
        /// It was removed for <int> to work properly. Current key name: "Metadata". (20150325) 
        /// </summary>
        public const string MetadataKey = "Metadata";
        /// <summary>
        /// Generic name key; the section it appears in gives it its meaning.
        /// </summary>
        public const string NameKey = "Name";
        /// <summary>
        /// Generic value key; the section it appears in gives it its meaning.
        /// </summary>
        public const string ValueKey = "Value";
        /// <summary>
        /// Key holding a regular expression as text.
        /// </summary>
        public const string RegExpKey = "RegExp";
        /// <summary>
        /// Not used.
        /// </summary>
        public const string MinSizeKey = "MinSize";
        /// <summary>
        /// Contains maximum number of characters.
        /// </summary>
        public const string SizeKey = "Size";
        /// <summary>
        /// Contains type of control to be used.
        /// Panels:
        /// 0-Text
        /// 1-MultiText
        /// 2-ContextSel (Picklist) view?
        /// 3-RoleSelection (??? what is it?)
        /// 5-RadioButton
        /// 6-CheckBox
        /// 8-Empty Picklist
        /// 9-Validated empty picklist view?
        /// 4-Button
        /// 10-Tax ID (exception - see below)
        /// 25-Zip Code / Postal Code
        /// 30-Toggle Button
        /// 34-Button in Top bar
        /// 35-Validation Print
        /// 40-Validated Picklist
        /// 50-Time (Date&Time?)
        /// 60-Logical B.READ Text (Text works too)
        /// 70-Logical B.READ Text (Formatted) (MultiText works too)
        /// 
        /// Exceptions:
        /// 2001-DateTime stamp of scanning
        /// 2003-Today's Date
        /// 2005-SSO 
        /// 2007-ToolTip (ControlType w/o control)
        /// 2009-Picture Box?
        /// 2010-Picture Button
        /// 2012-Tax ID (type 10 combined with PolicyFormat) 
        /// 2013-Logical Npela//B.READ (Exception for barcodes Type Tax ID)
        /// 2000-Timer control for other controls
        /// </summary>
        public const string TypeKey = "Type";
        /// <summary>
        /// Contains true or false
        /// </summary>
        public const string RequiredKey = "Required";
        /// <summary>
        /// Contains sample data displayed in text fields
        /// when empty.
        /// </summary>
        public const string SampleKey = "Sample";
        /// <summary>
        /// Contains tooltip displayed on rollover.
        /// </summary>
        public const string TooltipKey = "Tooltip";
        /// <summary>
        /// Scan colour mode choice. The stored key is spelled "ScanColors" even though the constant
        /// name says Colour, so files must use the "Colors" spelling.
        /// </summary>
        public const string ScanColourKey = "ScanColors";
        /// <summary>
        /// Contains scan colour mode choice lock.
        /// </summary>
        public const string ScanColourLockKey = "ScanColorsLock";
        /// <summary>
        /// Contains zero-based offset of section package in ICP
        /// (standalone Fremont) package list.
        /// </summary>
        public const string ScanTypeKey = "ScanType"; // + choicelock
        /// <summary>
        /// Contains scan type choice lock.
        /// </summary>
        public const string ScanTypeLockKey = "ScanTypeLock";
        /// <summary>
        /// Contains scan sides choice.
        /// </summary>
        public const string ScanSidesKey = "ScanSides"; // + choicelock
        /// <summary>
        /// Contains scan sides choice lock.
        /// </summary>
        public const string ScanSidesLockKey = "ScanSidesLock";
        /// <summary>
        /// Contains scan size choice.
        /// </summary>
        public const string ScanSizeKey = "ScanSize"; // + choicelock
        /// <summary>
        /// Contains scan size choice lock.
        /// </summary>
        public const string ScanSizeLockKey = "ScanSizeLock";
        /// <summary>
        /// Contains scan resolution choice
        /// </summary>
        public const string ScanResolutionKey = "ScanResolution"; // + choicelock
        /// <summary>
        /// Contains scan resolution choice lock
        /// </summary>
        public const string ScanResolutionLockKey = "ScanResolutionLock";
        /// <summary>
        /// Contains scan orientation choice.
        /// </summary>
        public const string ScanOrientationKey = "ScanOrientation"; // + choicelock
        /// <summary>
        /// Contains scan orientation choice lock.
        /// </summary>
        public const string ScanOrientationLockKey = "ScanOrientationLock";
        /// <summary>
        /// Deprecated.
        /// </summary>
        public const string ScanMinPagesKey = "ScanMinPages"; // + choicelock
        /// <summary>
        /// Used application wide?
        /// Determines number of pages for scanning in Fremont/
        /// Standalone.
        /// </summary>
        public const string ScanMaxPagesKey = "ScanMaxPages"; // + choicelock


        /// <summary>
        /// Web server address; the HTTP and HTTPS ports are kept under separate keys.
        /// </summary>
        public const string WebServerAddressKey = "WebServerAddress";

        /// <summary>
        /// Non-SSL web server port.
        /// </summary>
        public const string WebServerPortKey = "WebServerPort";

        /// <summary>
        /// SSL web server port, kept apart from WebServerPort so both ports can be set.
        /// </summary>
        public const string WebServerSslPortKey = "WebServerSslPort";

        /// <summary>
        /// Key name for the STA port.
        /// </summary>
        public const string StaPortKey = "StaPort";

        /// <summary>
        /// FTP control port. The data ports are given as the range FtpDataPortFrom to
        /// FtpDataPortTo.
        /// </summary>
        public const string FtpPortKey = "FtpPort";

        /// <summary>
        /// FTP data port range, lower value.
        /// </summary>
        public const string FtpDataPortFromKey = "FtpDataPortFrom";

        /// <summary>
        /// FTP data port range, higher value..
        /// </summary>
        public const string FtpDataPortToKey = "FtpDataPortTo";

        /// <summary>
        /// Defines if HTTP and FTP should ignore ssl or check certificates.
        /// </summary>
        public const string UseNonSslKey = "UseNonSsl";

        /// <summary>
        /// Store name of the certificate for SSL communications.
        /// </summary>
        public const string CertificateStoreKey = "CertificateStore";

        /// <summary>
        /// Thumbprint of the certificate for SSL communications.
        /// </summary>
        public const string CertificateThumbprintKey = "CertificateThumbprint";

        /// <summary>
        /// Hostname of the certificate for SSL communications.
        /// </summary>
        public const string CertificateHostNameKey = "CertificateHostName";

        /// <summary>
        /// Contains 0 or a value >=60s (900s) of timeout while capturing folder or StaFolder.
        /// This option is used by capture sections to invalidate potential missing package.
        /// There is also server wide timeout defined by KEY_RECLAIM_HANGING.HANGING_FLOWS.STANDBY_TIMEOUT parameter (default for 20 minutes).
        /// In order to disable server timeout - set it to 0.
        /// When both, server timeout and system timeout are used, the smaller of them is applied to a single package.
        /// </summary>
        public const string TimeoutKey = "Timeout";

        /// <summary>
        /// File is interactive, designer will ask for conversion format.
        /// Not used.
        /// </summary>
        public const string InteractiveKey = "Interactive";

        /// <summary>
        /// Contains relative path to routing script associated with form.
        /// </summary>
        public const string ScriptKey = "Script";

        /// <summary>
        /// Script on DBMS using ODBC.
        /// </summary>
        public const string QueryKey = "Query";

        /// <summary>
        /// DB connection string.
        /// </summary>
        public const string ConnectionStringKey = "ConnectionString";

        /// <summary>
        /// Input column name, used together with the Query and ConnectionString keys.
        /// </summary>
        public const string ColumnInKey = "ColumnIn";
        /// <summary>
        /// Output column name, used together with the Query and ConnectionString keys.
        /// </summary>
        public const string ColumnOutKey = "ColumnOut";

        /// <summary>
        /// Not used.
        /// </summary>
        public const string OdbcKey = "Odbc";

        /// <summary>
        /// Key holding an XML path.
        /// </summary>
        public const string XmlPathKey = "XMLPath";

        /// <summary>
        /// First XML expression, evaluated against the document named by XMLPath.
        /// </summary>
        public const string XmlExpressionKey = "XMLExpression";

        /// <summary>
        /// Second XML expression, stored under its own key next to XMLExpression.
        /// </summary>
        public const string XmlExpression2Key = "XMLExpression2";

        /// <summary>
        /// SameXPath routing when the same value for different sources.
        /// </summary>
        public const string SameXPathKey = "SameXPath";

        /// <summary>
        /// Not used.
        /// </summary>
        public const string EncodingKey = "Encoding";

        /// <summary>
        /// Key name for the encryption option.
        /// </summary>
        public const string EncryptionKey = "Encryption";

        /// <summary>
        /// PaperCut server address.
        /// </summary>
        public const string PapercutServerAddressKey = "PapercutServer";

        /// <summary>
        /// PaperCut server port.
        /// </summary>
        public const string PapercutPortKey = "PapercutPort";

        /// <summary>
        /// MyQ server address.
        /// </summary>
        public const string MyQServerAddressKey = "MyQServer";

        /// <summary>
        /// MyQ server non-SSL port.
        /// </summary>
        public const string MyQPortKey = "MyQPort";

        /// <summary>
        /// MyQ SSL port, kept apart from the non-SSL MyQPort.
        /// </summary>
        public const string MyQSslPortKey = "MyQSslPort";

        /// <summary>
        /// Client id for the MyQ API.
        /// </summary>
        public const string MyQClientIdKey = "MyQClientId";

        /// <summary>
        /// Client secret for the MyQ API.
        /// </summary>
        public const string MyQClientSecretKey = "MyQClientSecret";

        /// <summary>
        /// MyQ API version.
        /// </summary>
        public const string MyQApiVersionKey = "MyQApiVersion";

        /// <summary>
        /// API key for MyQ.
        /// </summary>
        public const string MyQApiKey = "MyQApiKey";

        /// <summary>
        /// MyQ user name, separate from the generic Username key.
        /// </summary>
        public const string MyQUserNameKey = "MyQUserName";

        /// <summary>
        /// MyQ password, separate from the generic Password key.
        /// </summary>
        public const string MyQPasswordKey = "MyQPassword";

        /// <summary>
        /// Metadata injected into PDF.
        /// </summary>
        public const string AuthorKey = "Author";

        /// <summary>
        /// Metadata injected into PDF.
        /// </summary>
        public const string CategoryKey = "Category";
        /// <summary>
        /// Metadata injected into PDF.
        /// </summary>
        public const string CommentsKey = "Comments";
        /// <summary>
        /// Metadata injected into PDF.
        /// </summary>
        public const string KeywordsKey = "Keywords";
        /// <summary>
        /// Metadata injected into PDF.
        /// </summary>
        public const string SubjectKey = "Subject";

        /// <summary>
        /// Configure this MFP for this particular computer's IP address.
        /// When using with combined services, results in a problem where 
        /// the MFP is going offline sporaticaly. 
        /// </summary>
        public const string ClientAddressKey = "ClientAddress";
        /// <summary>
        /// Serial number of MFP from known range.
        /// </summary>
        public const string ClientSnKey = "ClientSn";
        /// <summary>
        /// Selected MFP model for automatic device detection.
        /// </summary>
        public const string MfpModelKey = "MFPModel";
        /// <summary>
        /// Maxio Access Server specific configuration.
        /// </summary>
        public const string StartPasswordKey = "StartPassword";
        /// <summary>
        /// Maxio Access Server specific configuration.
        /// ADA will be disabled when set to 0.
        /// </summary>
        public const string EnableQualetoCaptureSsoKey = "EnableQualetoCaptureSso";
        /// <summary>
        /// Guid assigned to this MFP.
        /// </summary>
        public const string TrClientGuidKey = "TrClientGuid";
        /// <summary>
        /// Name assigned to this MFP - CurrentComputerName, Brand+Serial Number, Fingerprinting MAC+S/N
        /// </summary>
        public const string TrClientNameKey = "TrClientName";
        /// <summary>
        /// Client type - 
        /// 0 - MFP Server - ?
        /// 1 – Universal client
        /// 2 – Equitrac - not certified
        /// 3 – Pcounter - not certified
        /// 4 - Printron - ?
        /// 5 – Print Tracker - not certified
        /// 6 – Xerox FAX - not certified
        /// 7 - Tungsten TSC - ?
        /// 8 - Tungsten TMC - Part of bridgeware
        /// 9 - Tungsten HP – LEGACY
        /// 10 - Tungsten Standalone
        /// 11 - Tungsten TPC - Triple Peak Client
        /// 12 - SmartESC - independent client
        /// 13 - Kofax Desktop - ?
        /// 14 - Kofax RV – LEGACY
        /// 15 - Kofax Timebased - ?
        /// 16 – Equitrac Servlet - w/ Mfp
        /// 17 - Tungsten PDA - "Active Directory User Logon" - no X.509 authentication
        /// 18 - Equitrac DT - without external api
        /// 19 – Equitrac SH – without external api
        /// 20 - Print Independent
        /// 21 - Tungsten HPCE – LEGACY
        /// 22 – Equitrac Scan Button
        /// 23 - Tungsten RV - "RoutingMode 1" in *.cfg file
        /// 24 - Tungsten HPAC - HP App Connector Client
        /// 25 - Tungsten Colormyne - Digital Terminal Process
        /// 26 - T3 Card Reader - Legacy
        /// 27 - T3 Card Reader SH - Legacy
        /// 28 - T3 Web Client - Legacy
        /// 29 - T3 API Service - Legacy
        /// 30 - T3 Standalone Click - Legacy
        /// 31 - Barcode Scanner - Legacy
        /// 32 - T3 Xerox App - Legacy
        /// 33 - T3 Scan - Legacy
        /// 34 - T3 In-Trail - Legacy
        /// 35 - T3 EcoTrak – Echo Keystroke Event
        /// 36 - T3 Print - Legacy
        /// 37 - Tungsten Workflow Client
        /// 38 - Tungsten Workflow Scan Client Legacy
        /// 39 - Tungsten 3.X Clients
        /// 40 - Tungsten New Workflow Client – WPF Based
        /// 41 - PaperCut NG or PaperCut MF
        /// 42 - Tungsten Kofax – KTA Web Capture
        /// 43 - (Kofax service for Tungsten server - not a client)
        /// 44 - Tungsten Epic Print
        /// 45 - Tungsten Epic Web Client
        /// 46 - Tungsten Kofax Custom Workflow
        /// 47 - Tungsten Immediate Capture
        /// 48 - Tungsten Drag & Drop
        /// 49 - Tungsten Legacy Custom Client
        /// 50 - Tungsten Kofax Ephesoft Workflow
        /// 51 - Tungsten Ephesoft Web Workflow
        /// 52 - Tungsten Kofax Python
        /// 53 - Ricoh Direct Connect
        /// 54 - Ricoh Enterprise Library
        /// 55 - Ricoh Service Client
        /// 56 - Tungsten Ephesoft Python
        /// 57 - Smart Upload Client
        /// </summary>
        public const string TrClientTypeKey = "TrClientType";
        /// <summary>
        /// Server address with protocol and port.
        /// Example: http://127.0.0.1:29000
        /// </summary>
        public const string TrClientAddressKey = "TrClientAddress";

        /// <summary>
        /// 192.168.1.30
        /// </summary>
        public const string SmtpAddressKey = "SMTPAdd"; //+Port? SMTPPort, from email

        /// <summary>
        /// 25
        /// </summary>
        public const string SmtpPortKey = "SMTPPort";
        /// <summary>
        /// 1
        /// </summary>
        public const string SmtpAuthKey = "SMTPAuth";
        /// <summary>
        /// "Hp" from email
        /// </summary>
        public const string SmtpSenderKey = "Sender";
        /// <summary>
        /// "HP_service" to email or CC:copy of answer
        /// </summary>
        public const string SmtpErrorAddKey = "ErrorAdd";
        /// <summary>
        /// Not used back to 20130124.
        /// Section SMTP for Server Notifications.
        /// Following options should be present in this section:
        /// Possible values:
        /// - 0: None - Use unencrypted connection to STMP server.
        /// - 1: SSL/TSL - Use encrypted connection to SMTP Server.
        /// - 2: STARTSSL - Use encrypted connection to SMTP Server using STARTTLS.
        /// If SMTPAuth = 0, the following values are allowed: 0, 2.
        /// If SMTPAuth = 1, the following values are allowed: 0.
        /// </summary>
        public const string SmtpSslModeKey = "SSLMode";
    }
}
