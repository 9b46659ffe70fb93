/*
 * Holds two manual-reset wait handles, one for success and one for failure, both created
 * unsignaled. Reset clears both so the pair can be reused, and Dispose releases both handles.
 */
using System;
using System.Threading;

namespace Faye
{
    internal sealed class FayeConnectionEvent : IDisposable
    {
        // メンバ
        private readonly ManualResetEvent _succeededEvent;
        private readonly ManualResetEvent _failedEvent;

        // コンストラクタ
        public FayeConnectionEvent()
        {
            // A manual-reset handle stays signaled once set until Reset is called, so every waiter
            // sees the outcome rather than just one.
            _succeededEvent = new ManualResetEvent(false);
            _failedEvent = new ManualResetEvent(false);
        }

        // プロパティ

        public ManualResetEvent SucceededEvent
        {
            get
            {
                return _succeededEvent;
            }
        }

        public ManualResetEvent FailedEvent
        {
            get
            {
                return _failedEvent;
            }
        }

        // メソッド

        public void Reset()
        {
            _failedEvent.Reset();
            _succeededEvent.Reset();
        }

        // IDisposableの実装

        public void Dispose()
        {
            _succeededEvent.Dispose();
            _failedEvent.Dispose();
        }
    }
}
