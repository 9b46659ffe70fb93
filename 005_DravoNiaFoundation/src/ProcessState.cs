/*
 * Tracks whether any work is running with a nesting counter and raises PropertyChanged for
 * IsProcessing only when that state flips. Each handle from BeginProcessing counts up when created
 * and down when disposed, so overlapping operations keep IsProcessing true until the last one
 * ends.
 */
using System;
using System.ComponentModel;

namespace DravoNia.Foundation
{
    public sealed class ProcessState : IProcessState, INotifyPropertyChanged
    {
        private int _processCount;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsProcessing => _processCount > 0;

        private void IncrementProcessCount()
        {
            _processCount++;

            // Only the step from 0 to 1 changes IsProcessing, so nested begins raise no extra
            // events.
            if (_processCount == 1)
            {
                OnPropertyChanged(nameof(IsProcessing));
            }
        }

        private void DecrementProcessCount()
        {
            _processCount--;

            // Reaching zero, or going below it, clamps the counter to zero and notifies. An extra
            // decrement therefore still raises the event, though IsProcessing stays false.
            if (_processCount <= 0)
            {
                _processCount = 0;
                OnPropertyChanged(nameof(IsProcessing));
            }
        }

        public IDisposable BeginProcessing()
        {
            return new Executing(this);
        }

        private class Executing : IDisposable
        {
            private readonly ProcessState _processState;

            public Executing(ProcessState processState)
            {
                _processState = processState;
                _processState.IncrementProcessCount();
            }

            public void Dispose()
            {
                _processState.DecrementProcessCount();
            }
        }
    }
}
