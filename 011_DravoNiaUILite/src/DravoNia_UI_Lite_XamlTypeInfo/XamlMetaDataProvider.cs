/*
 * Answers XAML type lookups for this library by passing each one, by Type or by full name, to a
 * XamlTypeInfoProvider made on the first lookup, and reports no xmlns definitions. XamlMember
 * describes one member of a user type. Its type and target type are looked up by name through that
 * same provider each time they are read. Its attachable, dependency-property and read-only flags
 * can only be switched on after construction. Reads and writes go through its Getter and Setter
 * delegates.
 */
using System;
using Windows.UI.Xaml.Markup;

namespace DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo
{
    /// <summary>
    /// The library's XAML metadata, which the app's provider asks for the types of this library.
    /// </summary>
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        private XamlTypeInfoProvider _provider;

        /// <summary>
        /// Created on the first lookup and reused by every later one.
        /// </summary>
        private XamlTypeInfoProvider Provider => _provider ?? (_provider = new XamlTypeInfoProvider());

        public IXamlType GetXamlType(Type type) => Provider.GetXamlTypeByType(type);

        public IXamlType GetXamlType(string fullName) => Provider.GetXamlTypeByName(fullName);

        public XmlnsDefinition[] GetXmlnsDefinitions() => new XmlnsDefinition[0];
    }

    /// <summary>
    /// A member of a user type, read and written through the provider's getter and setter; an
    /// attachable member names the type it attaches to.
    /// </summary>
    internal class XamlMember : IXamlMember
    {
        private readonly XamlTypeInfoProvider _provider;
        private readonly string _typeName;
        private string _targetTypeName;

        public XamlMember(XamlTypeInfoProvider provider, string name, string typeName)
        {
            _provider = provider;
            Name = name;
            _typeName = typeName;
        }

        public string Name { get; }
        public bool IsAttachable { get; private set; }
        public bool IsDependencyProperty { get; private set; }
        public bool IsReadOnly { get; private set; }
        /// <summary>
        /// Looked up on each read; when SetTargetTypeName was never called, the name passed here is
        /// null.
        /// </summary>
        public IXamlType TargetType => _provider.GetXamlTypeByName(_targetTypeName);
        public IXamlType Type => _provider.GetXamlTypeByName(_typeName);
        public Getter Getter { get; set; }
        public Setter Setter { get; set; }

        public void SetTargetTypeName(string targetTypeName) => _targetTypeName = targetTypeName;

        public void SetIsAttachable() => IsAttachable = true;

        public void SetIsDependencyProperty() => IsDependencyProperty = true;

        public void SetIsReadOnly() => IsReadOnly = true;

        /// <summary>
        /// Throws InvalidOperationException when no Getter was assigned; SetValue does the same
        /// when Setter is missing.
        /// </summary>
        public object GetValue(object instance)
        {
            if (Getter == null)
            {
                throw new InvalidOperationException("GetValue");
            }
            return Getter(instance);
        }

        public void SetValue(object instance, object value)
        {
            if (Setter == null)
            {
                throw new InvalidOperationException("SetValue");
            }
            Setter(instance, value);
        }
    }
}
