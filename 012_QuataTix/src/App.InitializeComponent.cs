// Does what the UWP XAML compiler would generate for App.xaml, which no compiler builds on Linux:
// InitializeComponent loads the markup, and App hands the app's XAML type information to Windows.
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Markup;

namespace QuataTix
{
    partial class App : IXamlMetadataProvider
    {
        QuataTix_XamlTypeInfo.XamlTypeInfoProvider _provider;
        bool _contentLoaded;

        void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("ms-appx:///App.xaml"));
        }

        QuataTix_XamlTypeInfo.XamlTypeInfoProvider Provider
        {
            get { return _provider ?? (_provider = new QuataTix_XamlTypeInfo.XamlTypeInfoProvider()); }
        }

        public IXamlType GetXamlType(Type type)
        {
            return Provider.GetXamlTypeByType(type);
        }

        public IXamlType GetXamlType(string fullName)
        {
            return Provider.GetXamlTypeByName(fullName);
        }

        public XmlnsDefinition[] GetXmlnsDefinitions()
        {
            return new XmlnsDefinition[0];
        }
    }
}
