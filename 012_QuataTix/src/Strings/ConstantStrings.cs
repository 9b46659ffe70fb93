namespace QuataTix.Strings
{
    /// <summary>
    /// Fixed strings of the app.
    /// </summary>
    public static class ConstantStrings
    {
        /// <summary>
        /// Names of the files the app keeps.
        /// </summary>
        public static class ResourceNames
        {
            /// <summary>
            /// The name of a note's PDF file in its note folder.
            /// </summary>
            public const string PdfFileNameForDravoNiaPdf = "note.pdf";
        }
    }
}
