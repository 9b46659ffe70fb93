/*
 * Keeps one ink layer of a document page in step between local edits and a remote store. Local
 * edits go into an unstable set, which is merged into a sending set and pushed through the sender
 * queue. Remote update notifications are parsed on the receiver queue; when they are newer than
 * the stable set, the layer is fetched, merged into the stable set, and DataNotified fires so the
 * consumer calls PopData. OpenAsync must run first, because it loads the full set and subscribes
 * to updates. The edit methods and the remote handlers do nothing unless the current tag exists
 * and its attachment store is Latest.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNiaDX;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Serializing;
using QuataTix.Services.Sessions;
using Prism.Events;
using Windows.Foundation;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.Cards
{
    public sealed class DrawnLayerDataProvider : IScopedInkObjectDataProvider, IDisposable
    {
        /// <summary>
        /// Set by OpenAsync; while it is false, Close skips teardown.
        /// </summary>
        private bool _isOpened;

        private readonly Size _contentSize;
        private readonly DrawnGadget _drawnGadget;
        private readonly IMutable<DocumentPageTag> _attachmentTag;
        private readonly DocumentAttachmentLayerType _layerType;
        private readonly PubSubEvent<DocumentAttachmentLayerUpdateNotification> _documentAttachmentLayerUpdateEvent;
        /// <summary>
        /// Runs remote update handling, posted by OnRemoteDataChanged.
        /// </summary>
        private readonly TaskQueue _receiver;
        private readonly IResourceResolver _resourceResolver;
        /// <summary>
        /// Runs pushes of local edits, posted by OnLocalDataChanged and drained by FlushAsync.
        /// </summary>
        private readonly TaskQueue _sender;
        
        /// <summary>
        /// Holds merged, confirmed layer data; PopData hands it out by flipping its buffers.
        /// </summary>
        private readonly DoubleBufferedInkObjectDataSet _stableDataSet;
        /// <summary>
        /// Collects local edits until the next sender run moves them into the sending set.
        /// </summary>
        private readonly EditableInkObjectDataSet _unstableDataSet;
        /// <summary>
        /// Holds edits waiting to be pushed; it is recycled only after a push returns.
        /// </summary>
        private readonly EditableInkObjectDataSet _sendingDataSet;

        private SubscriptionToken _subscriptionToken;
        private readonly Events.ScreenSharing.RealtimeCommunicationErrorEvent _realtimeCommunicationErrorEvent;

        public DrawnLayerDataProvider(IEventAggregator eventAggregator,
            IResourceResolver resourceResolver, Size contentSize, DrawnGadget drawnGadget,
            IMutable<DocumentPageTag> attachmentTag, DocumentAttachmentLayerType layerType)
        {
            _resourceResolver = resourceResolver;
            _contentSize = contentSize;
            _drawnGadget = drawnGadget;
            _attachmentTag = attachmentTag;
            _layerType = layerType;

            // The layer type picks which update event the provider listens to; any other type
            // fails construction.
            switch (layerType)
            {
                case DocumentAttachmentLayerType.ExtensionLayer:
                    _documentAttachmentLayerUpdateEvent = eventAggregator.GetEvent<Events.ScreenSharing.DocumentExtensionLayerUpdateEvent>();
                    break;
                case DocumentAttachmentLayerType.AnnotationLayer:
                    _documentAttachmentLayerUpdateEvent = eventAggregator.GetEvent<Events.ScreenSharing.DocumentAnnotationLayerUpdateEvent>();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("layerType");
            }

            _realtimeCommunicationErrorEvent = eventAggregator.GetEvent<Events.ScreenSharing.RealtimeCommunicationErrorEvent>();

            _stableDataSet = new DoubleBufferedInkObjectDataSet();
            _unstableDataSet = new EditableInkObjectDataSet();
            _sendingDataSet = new EditableInkObjectDataSet();

            _sender = new TaskQueue();
            _receiver = new TaskQueue();
        }

        public bool AddObject(IInkObject value)
        {
            // Returns true when the edit is refused (no tag, or store not Latest) and false when
            // it is recorded.
            if (_attachmentTag.Value == null || _attachmentTag.Value.Attachment.AttachmentStore != DocumentAttachmentStore.Latest)
            {
                return true;
            }
            _unstableDataSet.AddObject(value);
            OnLocalDataChanged();
            return false;
        }

        public void RemoveObject(Guid id)
        {
            if (_attachmentTag.Value == null || _attachmentTag.Value.Attachment.AttachmentStore != DocumentAttachmentStore.Latest)
            {
                return;
            }
            _unstableDataSet.RemoveObject(id);
            OnLocalDataChanged();
        }

        public bool AddObjects(IEnumerable<IInkObject> values)
        {
            if (_attachmentTag.Value == null || _attachmentTag.Value.Attachment.AttachmentStore != DocumentAttachmentStore.Latest)
            {
                return true;
            }
            _unstableDataSet.AddObjects(values);
            OnLocalDataChanged();
            return false;
        }


        /// <summary>
        /// With removeBase, the unstable set is also marked to ignore its base data after the
        /// removals.
        /// </summary>
        public void RemoveObjects(IEnumerable<Guid> values, bool removeBase)
        {
            if (_attachmentTag.Value == null || _attachmentTag.Value.Attachment.AttachmentStore != DocumentAttachmentStore.Latest)
            {
                return;
            }
            _unstableDataSet.RemoveObjects(values);
            if (removeBase)
            {
                _unstableDataSet.MakeIgnoreBase();
            }
            OnLocalDataChanged();
        }

        public IInkObjectDataSet PopData()
        {
            return _stableDataSet.Flip();
        }

        public event EventHandler<object> DataNotified;

        public void Dispose()
        {
            Close();
        }

        public async Task OpenAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Closing first drops any earlier subscription, queued work and data before reloading.
            Close();
            _isOpened = true;

            try
            {
                var result = await _resourceResolver.GetFullsetDrawnDataSetAsync(
                    _contentSize, _drawnGadget, _attachmentTag.Value, _layerType, cancellationToken, downloadProgress);

                // Cancellation is checked after the download so a cancelled open merges nothing.
                cancellationToken.ThrowIfCancellationRequested();
                _stableDataSet.Marge(result);
                // Both edit sets restart empty, sized to the loaded layer.
                _unstableDataSet.Recycle(result.Size, -1L);
                _sendingDataSet.Recycle(result.Size, -1L);

                // Subscribing only after the merge means no remote update is handled against an
                // empty stable set; handlers run on the UI thread.
                _subscriptionToken = _documentAttachmentLayerUpdateEvent.Subscribe(OnRemoteDataChanged, ThreadOption.UIThread);
            }
            catch (Exception)
            {
                // A failed or cancelled open is torn down before the exception propagates.
                Close();
                throw;
            }
        }

        private void Close()
        {
            if (!_isOpened)
            {
                return;
            }

            if (_subscriptionToken != null)
            {
                _subscriptionToken.Dispose();
                _subscriptionToken = null;
            }

            // Pending sends and receives are cancelled before the sets are cleared.
            _sender.CancelAll();
            _receiver.CancelAll();
            _stableDataSet.Clear();
            _unstableDataSet.Clear();
            _sendingDataSet.Clear();
        }

        private void HandleTaskException(TaskCallbackArgs args)
        {
            if (args.Exception != null)
            {
                _realtimeCommunicationErrorEvent.Publish(args.Exception);
            }
        }

        private void OnLocalDataChanged()
        {
            // The handler drains whatever has piled up, so one run can carry several edits.
            _sender.ClearPost(HandleLocalDataChanged, HandleTaskException);
        }

        private async Task HandleLocalDataChanged(CancellationToken cancellationToken)
        {
            if (_unstableDataSet.IsDirty)
            {
                // Edits move to the sending set first, so the unstable set is free for new edits
                // while the push is in flight.
                _sendingDataSet.Marge(_unstableDataSet);
                _unstableDataSet.Recycle();
            }
            if (_sendingDataSet.IsDirty && 
                _attachmentTag.Value != null && _attachmentTag.Value.Attachment.AttachmentStore == DocumentAttachmentStore.Latest)
            {
                // If this push throws, the recycle below is skipped and the sending set keeps its
                // edits for the next run.
                await _resourceResolver.PushDocumentAttachmentLayerAsync(_attachmentTag.Value.Id, _attachmentTag.Value.Page, _layerType,
                    _sendingDataSet, cancellationToken, new Progress<AmountOfDataTransferred>());
                _sendingDataSet.Recycle();
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        private void OnRemoteDataChanged(DocumentAttachmentLayerUpdateNotification notification)
        {
            if (_attachmentTag.Value == null || _attachmentTag.Value.Attachment.AttachmentStore != DocumentAttachmentStore.Latest)
            {
                return;
            }
            // Notifications for another document or page are ignored.
            if (notification.Document != _attachmentTag.Value.Id || notification.Index != _attachmentTag.Value.Page)
            {
                return;
            }
            _receiver.Post(async cancellationToken => await HandleRemoteDataChanged(notification.Data, cancellationToken), HandleTaskException);
        }

        private async Task HandleRemoteDataChanged(string message, CancellationToken cancellationToken)
        {
            // A message that cannot be parsed yields null and is dropped.
            var result = await InkObjectDeserializer.TryJsonToInkObjectDataSetAsync(message, cancellationToken);
            if (result == null)
            {
                return;
            }
            cancellationToken.ThrowIfCancellationRequested();
            // The tag may have changed during parsing, so it is checked again.
            if (_attachmentTag.Value == null || _attachmentTag.Value.Attachment.AttachmentStore != DocumentAttachmentStore.Latest)
            {
                return;
            }
            // A fetch is skipped only when both generations are positive and the stable one is not
            // older. For example, stable 5 with incoming 5 is skipped and incoming 6 is fetched.
            // If either generation is 0, the layer is always fetched.
            var generation = _stableDataSet.Generation;
            if (generation > 0L &&
                result.Generation > 0L &&
                generation >= result.Generation)
            {
                return;
            }

            // The current stable generation is sent with the request; a null layer means nothing
            // to merge.
            var layer = await _resourceResolver.TryGetDocumentAttachmentLayerAsync(_attachmentTag.Value.Id,
                _attachmentTag.Value.Page, _layerType, generation, cancellationToken, new Progress<AmountOfDataTransferred>());
            
            cancellationToken.ThrowIfCancellationRequested();
            if (layer == null)
            {
                return;
            }
            _stableDataSet.Marge(layer);
            // Consumers are told only after new data is merged into the stable set.
            OnDataNotified();
        }

        private void OnDataNotified()
        {
            // Copying the delegate means a handler removed between the check and the call cannot
            // cause a null call.
            var handler = DataNotified;
            if (handler != null) handler(this, null);
        }

        /// <summary>
        /// Returns the sender queue's flush as a Windows Runtime action.
        /// </summary>
        public IAsyncAction FlushAsync()
        {
            return _sender.FlushAsync().AsAsyncAction();
        }
    }
}
