/*
 * Event data that reports whether a video source exists, through a flag set once at construction.
 */
using System;

namespace QuataTix.ViewModels.DataExchange {

    public sealed class VideoSourceChangedEventArgs : EventArgs {

        public bool SourceExists { get; }

        public VideoSourceChangedEventArgs(bool sourceExists) {
            SourceExists = sourceExists;
        }
    }
}
