/*
 * Packs a pointer's trajectory into a Base64 string of TrajectoryPointNative records. Serialize
 * copies at most the first 500 points of a ring buffer into a work array allocated once per
 * instance. It stores X and Y as float and the time as Microseconds / 100 converted to uint, then
 * encodes only the bytes written.
 */
using DravoNia.Foundation;
using DravoNia.UI.Lite;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Trajectory
{
    public sealed class TrajectoryPointerSerializer
    {
        /// <summary>
        /// Sized for 500 records and reused by every call, so calls on one instance must not
        /// overlap.
        /// </summary>
        private readonly byte[] _work;

        public TrajectoryPointerSerializer()
        {
            _work = new byte[Marshal.SizeOf<TrajectoryPointNative>() * 500];            
        }

        public string Serialize(RingBuffer<TrajectoryPoint> buffer)
        {
            var n500 = Math.Min(buffer.Count, 500);

            unsafe
            {
                fixed(byte* pWork = _work)
                {
                    unsafe
                    {
                        var p = (TrajectoryPointNative*)pWork;

                        for (var i = 0; i < n500; ++i)
                        {
                            var entry = buffer[i];
                            p->X = (float)entry.Point.X;
                            p->Y = (float)entry.Point.Y;
                            // Time in units of 100 microseconds: 1,234,567 microseconds becomes
                            // 12345.
                            p->HundredMicroseconds = (uint)(entry.Microseconds / 100);
                            ++p;
                        }
                    }
                }
            }

            

            // With 3 points only 3 records' bytes are encoded, so leftover bytes from an earlier,
            // longer call are not included.
            return Convert.ToBase64String(_work, 0, Marshal.SizeOf<TrajectoryPointNative>() * n500);
        }

    }
}
