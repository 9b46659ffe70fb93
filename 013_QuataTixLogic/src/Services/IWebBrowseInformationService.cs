/*
 * Gives the browser's default page Uri and builds a search Uri from a keyword.
 */
using System;

namespace QuataTix.Logic.Services
{
    public interface IWebBrowseInformationService
    {
        Uri GetDefaultPageUri();

        Uri BuildSearrchQuery(string keyword);
    }
}
