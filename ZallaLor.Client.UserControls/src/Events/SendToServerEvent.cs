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

        // What the sender asks of the upload beyond the answers: start it at once (after the settings), clear the
        // composition once sent, run it in the background, the name of the composed file (unique unless set), the
        // destination chosen ("RenmeNex" or "File"), the files sent, and a step given the upload screen before it starts.
        public bool TriggerUploadAfterSettings { get; set; }
        public bool ClearCompositionAfterSending { get; set; }
        public bool? ProcessInBackground { get; set; } = false;
        public string ComposedFileName { get; set; } = System.Guid.NewGuid().ToString("N");
        public string SelectedRadioButton { get; set; }
        public List<string> FileNames { get; set; }
        public System.Func<ViewModels.UploadDocumentsViewModel, System.Threading.Tasks.Task> Callback { get; set; } = screen => System.Threading.Tasks.Task.CompletedTask;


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
