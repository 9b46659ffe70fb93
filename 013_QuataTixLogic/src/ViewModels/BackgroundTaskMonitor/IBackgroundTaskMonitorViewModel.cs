/*
 * Defines the read-only state a view binds to while background uploads run. It covers each upload
 * kind (share, distribute, submit, material and note) with uploading flags and progress values.
 * Most kinds also have in-progress flags, queued counts and has-queued flags. The contract also
 * carries a network status message and success notices with their texts. Every member is get-only,
 * so consumers of this contract can read the state but never change it.
 */
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;

namespace QuataTix.Logic.ViewModels.BackgroundTaskMonitor
{
    public interface IBackgroundTaskMonitorViewModel
    {
        // Network Problems Status at Student side
        Boolean HasNetworkStatusMessage { get; }
        String NetworkStatusMessage { get; }


        // Share
        Boolean IsShareUploading { get; }
        Double ShareUploadPercentage { get; }

        // Distribute
        Boolean IsDistributeUploading { get; }
        Double DistributeUploadPercentage { get; }

        // Submit
        Boolean IsSubmitUploading { get; }
        /// <summary>
        /// Submit and material each have their own uploading flag and percentage, so both can be
        /// reported at the same time.
        /// </summary>
        Boolean IsMaterialUploading { get; }

        Double SubmitUploadPercentage { get; }
        Double MaterialUploadPercentage { get; }


        // Queued


        Int32 ShareQueuedCount { get; }

        Int32 DistributeQueuedCount { get; }

        Int32 SubmitQueuedCount { get; }
        Int32 MaterialQueuedCount { get; }

        /// <summary>
        /// The in-progress flags are separate from the uploading flags and queued counts above, and
        /// the contract does not tie them together, so a view should not assume one implies
        /// another.
        /// </summary>
        Boolean IsShareInProgress { get; }

        Boolean IsMaterialInProgress { get; }
        Boolean IsSubmitInProgress { get; }
        Boolean IsDistributeInProgress { get; }

        /// <summary>
        /// Boolean counterparts of the queued counts above, one for each upload kind except note
        /// uploads, which have no queue members at all.
        /// </summary>
        Boolean HasMaterialQueuedItem { get; }
        Boolean HasSubmitQueuedItem { get; }
        Boolean HasDistributeQueuedItem { get; }
        Boolean HasShareQueuedItem { get; }



        // Note Uploading

        Boolean IsNoteUploading { get; }
        Double NoteUploadPercentage { get; }


        // Succeeded notifications:

        Boolean ShowPostMaterialSucceeded { get; }

        /// <summary>
        /// Each success flag is paired with its own message string, covering send, submit and
        /// post-material.
        /// </summary>
        Boolean ShowSendSucceeded { get; }
        Boolean ShowSubmitSucceeded { get; }

        String SubmitSucceededMessage { get; }

        String SendSucceededMessage { get; }
        String PostMaterialSucceededMessage { get; }
    }
}
