namespace QuataTix.Services
{
    /// <summary>
    /// Specifies encoding property type.
    /// </summary>
    public enum EncodingPropertyType
    {
        /// <summary>
        /// Image.
        /// </summary>
        Image,

        /// <summary>
        /// Video.
        /// </summary>
        Video,
    }
}
