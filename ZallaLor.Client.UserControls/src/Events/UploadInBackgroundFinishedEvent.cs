/*
 * Reports the end of a background upload. It carries the documents handled, an event aggregator,
 * whether this was the only document, whether composing failed, and a token for the composition.
 * Successful combines the failure flag with each document's upload state, and a null document list
 * counts as no failures.
 */
namespace ZallaLor.Client.UserControls.Events
{
    using System.Collections.Generic;
    using Caliburn.Micro;
    using ZallaLor.Client.UserControls.Helpers;

    public class UploadInBackgroundFinishedEvent
    {
        #region Members

        /// <summary>
        /// Only the reference to the list is stored, so later changes by its owner show in
        /// Documents and in Successful.
        /// </summary>
        private readonly List<Document> documents;
        private readonly EventAggregator eventAggregator;
        private readonly bool isOnlyDoc;
        private readonly bool isCompositionFailed;
        /// <summary>
        /// Identifies the composition this upload belongs to. Compositions wraps it in a new
        /// one-element list on every read.
        /// </summary>
        private readonly System.Guid tokenGuid;

        #endregion

        #region Constructor

        public UploadInBackgroundFinishedEvent(List<Document> documents, EventAggregator eventAggregator, bool isOnlyDoc, bool isCompositionFailed, System.Guid token)
        {
            this.documents = documents;
            this.eventAggregator = eventAggregator;
            this.isOnlyDoc = isOnlyDoc;
            this.isCompositionFailed = isCompositionFailed;
            tokenGuid = token;
        }

        #endregion

        public List<Document> Documents => documents;
        public EventAggregator EventAggregator => eventAggregator;
        public bool IsOnlyDoc => isOnlyDoc;
        public bool IsCompositionFailed => isCompositionFailed;

        public System.Guid TokenGuid => tokenGuid;

        /// <summary>The compositions (by token) this upload finished.</summary>
        public List<System.Guid> Compositions => new List<System.Guid> { tokenGuid };

        /// <summary>No composition and no document failed.</summary>
        public bool Successful => !isCompositionFailed && (documents == null || documents.TrueForAll(d => d.UploadState != ZallaLor.Ui.Common.Types.ProgressState.Failed));
    }
}
