/*
 * Enums for document kinds and submitted-document sort orders; every member has an explicit
 * integer value.
 */
namespace QuataTix.ViewModels.DataExchange
{
    public enum DocumentType
    {
        MaterialDocument = 0,
        ShareDocument = 1,
    }

    public enum SubmitDocumentOrderType
    {
        BySignInId = 0,
        ByTimestampAscending = 1,
        ByTimestampDescending = 2
    }
}
