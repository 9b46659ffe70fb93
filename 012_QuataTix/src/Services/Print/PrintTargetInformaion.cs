/*
 * An immutable value that pairs a print job's total page count with the index of the page being
 * printed; it stores what the constructor receives without checking it.
 */
namespace QuataTix.Services.Print
{
    public struct PrintTargetInformaion
    {
        private readonly int _totalPageCount;
        private readonly int _currentPageIndex;

        public PrintTargetInformaion(int totalPageCount, int currentPageIndex)
        {
            _totalPageCount = totalPageCount;
            _currentPageIndex = currentPageIndex;
        }

        public int TotalPageCount
        {
            get { return _totalPageCount; }
        }

        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
        }
    }
}
