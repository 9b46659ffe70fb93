/*
 * Runs a callback once per rendered frame by subscribing to CompositionTarget.Rendering, and
 * unsubscribes when the callback returns true or StopHook is called.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    [SuppressMessage("Microsoft.Maintainability", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    internal sealed class CompositeTargetHook
    {
        #region Private members

        Func<bool> _onTick;

        bool IsHooked { get; set; }

        #endregion

        #region Public methods

        public void StartHook(Func<bool> onTick)
        {
            // A second StartHook while hooked is ignored, so the first callback is kept and the
            // handler is never subscribed twice.
            if (IsHooked) return;

            _onTick = onTick;
            IsHooked = true;

            CompositionTarget.Rendering += CompositionTarget_Rendering;
        }

        void CompositionTarget_Rendering(object sender, object e)
        {
            if (!IsHooked || _onTick == null) return;

            // Returning true from the callback ends the hook after this frame.
            if (_onTick())
            {
                StopHook();
            }
        }

        public void StopHook()
        {
            if (!IsHooked) return;

            IsHooked = false;

            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            _onTick = null;
        }

        #endregion
    }
}
