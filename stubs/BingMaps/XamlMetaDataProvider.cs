// Stands in for the XAML type info of the Bing Maps control (Bing.Maps, not served): it describes no type, so the app's own provider describes the map types it names.
using System;
using Windows.UI.Xaml.Markup;

namespace Bing.Maps.Bing_Maps_XamlTypeInfo
{
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        public IXamlType GetXamlType(Type type)
        {
            return null;
        }

        public IXamlType GetXamlType(string fullName)
        {
            return null;
        }

        public XmlnsDefinition[] GetXmlnsDefinitions()
        {
            return new XmlnsDefinition[0];
        }
    }
}
