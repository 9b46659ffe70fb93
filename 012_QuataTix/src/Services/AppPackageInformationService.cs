/*
 * Supplies app identity text to callers: the publisher name and version come from the installed
 * package captured once at construction, the display name from a localized resource, and the app
 * name is a fixed string.
 */
using System;
using System.Globalization;
using Windows.ApplicationModel;
using Prism.Windows.AppModel;

namespace QuataTix.Services
{
    public sealed class AppPackageInformationService : IAppPackageInformationService
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly Package _package;

        public AppPackageInformationService(IResourceLoader resourceLoader)
        {
            this._resourceLoader = resourceLoader;
            this._package = Package.Current;
        }

        public string GetPublisherDisplayName()
        {
            return this._package.PublisherDisplayName;
        }

        public string GetAppDisplayName()
        {
            return this._resourceLoader.GetString("SideloadingAppDisplayName");
        }

        public string GetAppName()
        {
            return "QuataTix School";
        }

        public string GetVersionString()
        {
            var package = this._package;
            var version = package.Id.Version;
            return String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}({3} s)"
                , version.Major, version.Minor, version.Build, version.Revision);
        }
    }
}
