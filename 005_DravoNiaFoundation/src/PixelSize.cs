namespace DravoNia.Foundation
{
    /// <summary>
    /// A size in whole pixels, as Math2D.ToPixelSize rounds it.
    /// </summary>
    public struct PixelSize
    {
        public PixelSize(uint width, uint height)
        {
            Width = width;
            Height = height;
        }

        public uint Width { get; }

        public uint Height { get; }
    }
}
