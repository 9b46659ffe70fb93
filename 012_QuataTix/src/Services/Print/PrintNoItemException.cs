/*
 * Message-less exception that PrintEmptyCallback throws from each of its content queries.
 */
namespace QuataTix.Services.Print
{
    using System;

    public sealed class PrintNoItemException : Exception
    {
    }
}
