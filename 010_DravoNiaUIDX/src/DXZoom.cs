/*
 * Holds a zoom state made of a scale and a center point, with equality that tolerates differences
 * below 1e-10 in the scale and in each center coordinate; both operators and Equals(object) route
 * to that comparison.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Media = Windows.UI.Xaml.Media;
using Composition = Windows.UI.Composition;
using M = System.Runtime.InteropServices;
using D3D = Windows.Graphics.DirectX.Direct3D11;
using DravoNia.UI;
using DravoNia.Logging;
using DravoNiaDX;

namespace DravoNia.UI.DX
{
    public struct DXZoom : IEquatable<DXZoom>
    {
        public bool Equals(DXZoom other)
        {
            return
                Math.Abs(this.Scale - other.Scale) < 0.0000000001
                && Math.Abs(this.Center.X - other.Center.X) < 0.0000000001
                && Math.Abs(this.Center.Y - other.Center.Y) < 0.0000000001;
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR, so this is (Scale hash * 397) ^ Center hash, built
            // from exact values rather than the tolerance Equals uses.
            return Scale.GetHashCode() * 397 ^ Center.GetHashCode();
        }

        public static bool operator ==(DXZoom left, DXZoom right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DXZoom left, DXZoom right)
        {
            return !left.Equals(right);
        }

        public double Scale { get; set; }
        public Point Center { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Returns false for null or any object that is not a boxed DXZoom.
            return (obj is DXZoom) && this.Equals((DXZoom) obj);
        }
    }
}
