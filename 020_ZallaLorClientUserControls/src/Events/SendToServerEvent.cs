namespace ZallaLor.Client.UserControls.Events
{
    using System.Collections.Generic;
    using ZallaLor.Client.Settings.Enums;
    using ZallaLor.Client.UserControls.Helpers;

    /// <summary>
    /// Collects the answers for each question group together with the upload target, for sending in
    /// one message.
    /// </summary>
    public class SendToServerEvent
    {
        #region Properties

        public Dictionary<string, string> GlobalQuestions { get; }
        public Dictionary<string, string> TemplateQuestions { get; }

        public Dictionary<string, string> FileSystemQuestions { get; }

        public Dictionary<string, string> ConnectorQuestions { get; }


        public Dictionary<string, string> DVFolderConnectorQuestions { get; }

        /// <summary>
        /// UploadOption and FileSystemInfo are public fields, not read-only properties, so any
        /// subscriber can change them for later subscribers.
        /// </summary>
        public UploadOption UploadOption;

        public FileSystemInfo FileSystemInfo;


        #endregion

        #region Constructor

        /// <summary>
        /// The argument order differs from the assignment order below; each dictionary still goes
        /// to the property of the same name.
        /// </summary>
        public SendToServerEvent(Dictionary<string, string> globalQuestions, Dictionary<string, string> templateQuestions, Dictionary<string, string> fileSystemQuestions,
            Dictionary<string, string> connectorQuestions, Dictionary<string, string> dvFolderConnectorQuestions, UploadOption uploadOption, FileSystemInfo fileSystemInfo)
        {
            this.GlobalQuestions = globalQuestions;
            this.TemplateQuestions = templateQuestions;
            this.ConnectorQuestions = connectorQuestions;
            this.DVFolderConnectorQuestions = dvFolderConnectorQuestions;
            this.UploadOption = uploadOption;
            this.FileSystemInfo = fileSystemInfo;
            this.FileSystemQuestions = fileSystemQuestions;
        }

        #endregion
    }
}
