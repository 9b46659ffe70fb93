/*
 * Serves one drawn ink layer for a document page and keeps it in sync in both directions.
 * OpenAsync loads the full data set into a double-buffered stable set and subscribes to remote
 * update events. Local edits go to an unstable set and are pushed by a sender agent. Remote
 * notifications are queued on a receiver agent that fetches newer generations and raises
 * DataNotified. Edits and remote updates apply only while the attachment tag is set and points at
 * the latest store. Close, also reached through Dispose and a failed open, cancels both agents,
 * unsubscribes and clears all three sets.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.UI.DX;
using DravoNiaDX;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Serializing;
using QuataTix.Logic.Events.ScreenSharing;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.Foundation;

namespace QuataTix.Logic.ViewModels.Cards
{
    public sealed class DrawnLayerDataProvider : IScopedInkObjectDataProvider
    {
        private bool _isOpened;
        private readonly Size _contentSize;
        private readonly DrawnGadget _drawnGadget;
        private readonly IMutable<DocumentPageTag> _attachmentTag;
        private readonly DocumentAttachmentLayerType _layerType;
        private readonly PubSubEvent<DocumentAttachmentLayerUpdateNotification> _documentAttachmentLayerUpdateEvent;
        /// <summary>
        /// Runs remote-message handling; a handler whose session id no longer matches the agent's
        /// Session returns without doing anything.
        /// </summary>
        private readonly SingleTaskAgent<string> _receiver;
        private readonly IResourceResolver _resourceResolver;
        private readonly SingleTaskAgent<object> _sender;
        /// <summary>
        /// Holds loaded and remotely merged data; PopData flips it to hand the caller the
        /// accumulated set.
        /// </summary>
        private readonly DoubleBufferedInkObjectDataSet _stableDataSet;
        /// <summary>
        /// Local edits not yet picked up by the sender.
        /// </summary>
        private readonly EditableInkObjectDataSet _unstableDataSet;
        /// <summary>
        /// Edits moved out of the unstable set for upload. It is recycled only after a push
        /// completes, so edits from a failed push are sent again in the next round.
        /// </summary>
        private readonly EditableInkObjectDataSet _sendingDataSet;
        private SubscriptionToken _subscriptionToken;
        private readonly RealtimeCommunicationErrorEvent _realtimeCommunicationErrorEvent;

        public DrawnLayerDataProvider(IEventAggregator eventAggregator, IResourceResolver resourceResolver, Size contentSize, DrawnGadget drawnGadget, IMutable<DocumentPageTag> attachmentTag, DocumentAttachmentLayerType layerType)
        {
            _resourceResolver = resourceResolver;
            _contentSize = contentSize;
            _drawnGadget = drawnGadget;
            _attachmentTag = attachmentTag;
            _layerType = layerType;
            // The layer type chooses which update event is subscribed to; any other value is
            // rejected at construction.
            switch (layerType)
            {
                case DocumentAttachmentLayerType.ExtensionLayer:
                    _documentAttachmentLayerUpdateEvent = eventAggregator.GetEvent<DocumentExtensionLayerUpdateEvent>();
                    break;
                case DocumentAttachmentLayerType.AnnotationLayer:
                    _documentAttachmentLayerUpdateEvent = eventAggregator.GetEvent<DocumentAnnotationLayerUpdateEvent>();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("layerType");
            }

            _realtimeCommunicationErrorEvent = eventAggregator.GetEvent<RealtimeCommunicationErrorEvent>();
            _stableDataSet = new DoubleBufferedInkObjectDataSet();
            _unstableDataSet = new EditableInkObjectDataSet();
            _sendingDataSet = new EditableInkObjectDataSet();
            _sender = new SingleTaskAgent<object>(HandleLocalDataChanged, OnUnhandledException);
            _receiver = new SingleTaskAgent<string>(HandleRemoteDataChanged, OnUnhandledException);
        }

        public bool AddObject(IInkObject value)
        {
            // With no attached page, or an attachment that is not the latest store, the object is
            // not recorded and true is returned; otherwise it is queued for sending and false is
            // returned.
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
            // Any earlier state is closed first, so calling OpenAsync again starts from a clean
            // provider.
            Close();
            _isOpened = true;

            try
            {
                IInkObjectDataSet dataSet = await _resourceResolver.GetFullsetDrawnDataSetAsync(
                    _contentSize, _drawnGadget, _attachmentTag.Value, _layerType, cancellationToken, downloadProgress);
                // 卡片の切り替えなどでキャンセルされたら、すでに読み込んでしまった分を捨てて終了する
                cancellationToken.ThrowIfCancellationRequested();

                // The unstable and sending sets are recycled to the loaded size before the
                // subscription is made, so remote notifications only arrive once the base data is
                // in place.
                _stableDataSet.Marge(dataSet);
                _unstableDataSet.Recycle(dataSet.Size, -1);
                _sendingDataSet.Recycle(dataSet.Size, -1);
                _subscriptionToken = _documentAttachmentLayerUpdateEvent.Subscribe(OnRemoteDataChanged, ThreadOption.UIThread);
            }
            catch (Exception)
            {
                // Any failure, cancellation included, closes the provider before rethrowing.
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

            _sender.Cancel();
            _receiver.Cancel();
            _stableDataSet.Clear();
            _unstableDataSet.Clear();
            _sendingDataSet.Clear();
        }

        private void OnUnhandledException(Exception exception)
        {
            // Agent failures are not rethrown; they are published as realtime communication
            // errors.
            _realtimeCommunicationErrorEvent.Publish(exception);
        }

        private void OnLocalDataChanged()
        {
            // Only a trigger is queued, with a null payload; the handler reads the data sets
            // itself.
            _sender.ClearPush(null);
        }

        private async Task HandleLocalDataChanged(Guid sessionId, object order, CancellationToken cancellationToken)
        {
            if (_sender.Session != sessionId)
            {
                return;
            }

            // Pending local edits move into the sending set before the push, so edits made during
            // an upload go into the fresh unstable set for the next round.
            if (_unstableDataSet.IsDirty)
            {
                _sendingDataSet.Marge(_unstableDataSet);
                _unstableDataSet.Recycle();
            }

            if (!_sendingDataSet.IsDirty)
            {
                return;
            }

            // 非同期処理中に不正になったら抜ける
            if (_attachmentTag.Value == null || _attachmentTag.Value.Attachment.AttachmentStore != DocumentAttachmentStore.Latest)
            {
                return;
            }
            await _resourceResolver.PushDocumentAttachmentLayerAsync(_attachmentTag.Value.Id, _attachmentTag.Value.Page, _layerType, _sendingDataSet, cancellationToken, new Progress<AmountOfDataTransferred>());
            _sendingDataSet.Recycle();
            // Cancellation is checked after recycling, so a push that already completed still
            // clears its sent edits.
            cancellationToken.ThrowIfCancellationRequested();
        }

        private void OnRemoteDataChanged(DocumentAttachmentLayerUpdateNotification notification)
        {
            if (_attachmentTag.Value == null || _attachmentTag.Value.Attachment.AttachmentStore != DocumentAttachmentStore.Latest)
            {
                return;
            }

            // Notifications for other documents or other pages are ignored.
            if (notification.Document != _attachmentTag.Value.Id || notification.Index != _attachmentTag.Value.Page)
            {
                return;
            }

            _receiver.Push(notification.Data);
        }

        private async Task HandleRemoteDataChanged(Guid sessionId, string message, CancellationToken cancellationToken)
        {
            if (_receiver.Session != sessionId)
            {
                return;
            }

            // A message that cannot be parsed yields null and is dropped.
            IInkObjectDataSet notifiedDataSet = await InkObjectDeserializer.TryJsonToInkObjectDataSetAsync(message, cancellationToken);
            if (notifiedDataSet == null)
            {
                return;
            }

            cancellationToken.ThrowIfCancellationRequested();
            if (_attachmentTag.Value == null || _attachmentTag.Value.Attachment.AttachmentStore != DocumentAttachmentStore.Latest)
            {
                return;
            }

            long currentGeneration = _stableDataSet.Generation;
            // Skips notifications that are not newer. With local generation 7, notified
            // generations 5 and 7 are ignored and 8 is fetched; a non-positive generation on
            // either side always fetches.
            if (currentGeneration > 0 && notifiedDataSet.Generation > 0 && currentGeneration >= notifiedDataSet.Generation)
            {
                return;
            }

            // Fetches changes relative to the current generation and merges them into the stable
            // set before DataNotified fires, so listeners can PopData right away.
            IInkObjectDataSet dataSet = await _resourceResolver.TryGetDocumentAttachmentLayerAsync(_attachmentTag.Value.Id, _attachmentTag.Value.Page, _layerType, currentGeneration, cancellationToken, new Progress<AmountOfDataTransferred>());
            cancellationToken.ThrowIfCancellationRequested();
            if (dataSet == null)
            {
                return;
            }

            _stableDataSet.Marge(dataSet);
            OnDataNotified();
        }

        private void OnDataNotified()
        {
            if (DataNotified != null)
            {
                DataNotified(this, null);
            }
        }

        public IAsyncAction FlushAsync()
        {
            // Exposes the sender agent's flush as a WinRT action.
            return _sender.FlushAsync().AsAsyncAction();
        }
    }
}
