/*
 * Which pages to print: all of them, the current one or a selected range.
 */
namespace QuataTix.Logic.Services.Print
{
    public enum PrintRange
    {
        All,
        Current,
        SelectRange
    }
}
