/*
 * Message-less exception that PrintEmptyCallback throws from each of its print requests.
 */
using System;


namespace QuataTix.Logic.Services.Print
{
    public sealed class PrintNoItemException : Exception
    {
    }
}
