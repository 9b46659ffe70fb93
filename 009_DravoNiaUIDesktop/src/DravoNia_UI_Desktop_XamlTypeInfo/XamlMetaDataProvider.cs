using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;

namespace DravoNia.UI.Desktop.DravoNia_UI_Desktop_XamlTypeInfo
{
    /// <summary>
    /// The library's XAML metadata, which the app's provider asks for the types of this library:
    /// the controls that the library's own default styles (Themes/Generic.xaml) name. The app's
    /// provider describes the library types that the app's pages use.
    /// </summary>
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        private static readonly Type[] UserTypes =
        {
            typeof(CardConnectionView), typeof(CardConnectorView), typeof(CardConnectorRollView),
            typeof(DesktopView), typeof(CardFrameView), typeof(CardGroupGripView)
        };

        private readonly Dictionary<string, IXamlType> _types = new Dictionary<string, IXamlType>();

        public IXamlType GetXamlType(Type type) => type == null ? null : GetXamlType(type.FullName);

        public IXamlType GetXamlType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
            {
                return null;
            }
            IXamlType xamlType;
            if (!_types.TryGetValue(fullName, out xamlType))
            {
                var type = UserTypes.FirstOrDefault(it => it.FullName == fullName);
                if (type == null)
                {
                    return null;
                }
                xamlType = new XamlUserType(type);
                _types.Add(fullName, xamlType);
            }
            return xamlType;
        }

        public XmlnsDefinition[] GetXmlnsDefinitions() => new XmlnsDefinition[0];
    }

    /// <summary>
    /// A platform type, known to the framework by its name; here only its name and CLR type.
    /// </summary>
    internal class XamlSystemBaseType : IXamlType
    {
        public XamlSystemBaseType(string fullName, Type underlyingType)
        {
            FullName = fullName;
            UnderlyingType = underlyingType;
        }

        public string FullName { get; }
        public Type UnderlyingType { get; }
        public virtual IXamlType BaseType => throw new NotImplementedException();
        public virtual IXamlMember ContentProperty => throw new NotImplementedException();
        public virtual bool IsArray => throw new NotImplementedException();
        public virtual bool IsCollection => throw new NotImplementedException();
        public virtual bool IsConstructible => throw new NotImplementedException();
        public virtual bool IsDictionary => throw new NotImplementedException();
        public virtual bool IsMarkupExtension => throw new NotImplementedException();
        public virtual bool IsBindable => throw new NotImplementedException();
        public virtual bool IsReturnTypeStub => throw new NotImplementedException();
        public virtual bool IsLocalType => throw new NotImplementedException();
        public virtual IXamlType ItemType => throw new NotImplementedException();
        public virtual IXamlType KeyType => throw new NotImplementedException();
        public virtual IXamlMember GetMember(string name) => throw new NotImplementedException();
        public virtual object ActivateInstance() => throw new NotImplementedException();
        public virtual void AddToMap(object instance, object key, object item) => throw new NotImplementedException();
        public virtual void AddToVector(object instance, object item) => throw new NotImplementedException();
        public virtual void RunInitializer() => throw new NotImplementedException();
        public virtual object CreateFromString(string input) => throw new NotImplementedException();
    }

    /// <summary>
    /// One of this library's controls: made with its public constructor, on its platform base
    /// class (Control, ContentControl or ItemsControl), whose members the framework knows itself;
    /// its own dependency properties are read and written through the framework.
    /// </summary>
    internal sealed class XamlUserType : XamlSystemBaseType
    {
        public XamlUserType(Type type) : base(type.FullName, type)
        {
        }

        public override IXamlType BaseType => new XamlSystemBaseType(UnderlyingType.BaseType.FullName, UnderlyingType.BaseType);
        public override IXamlMember ContentProperty => null;
        public override bool IsArray => false;
        public override bool IsCollection => false;
        public override bool IsConstructible => true;
        public override bool IsDictionary => false;
        public override bool IsMarkupExtension => false;
        public override bool IsBindable => false;
        public override bool IsReturnTypeStub => false;
        public override bool IsLocalType => true;
        public override IXamlType ItemType => null;
        public override IXamlType KeyType => null;
        public override IXamlMember GetMember(string name)
        {
            var property = UnderlyingType.GetProperty(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
            return property == null ? null : new XamlMember(property);
        }
        public override object ActivateInstance() => Activator.CreateInstance(UnderlyingType);

        public override void RunInitializer()
        {
            // Runs the static constructor, so the dependency properties exist before XAML reads them.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(UnderlyingType.TypeHandle);
        }

        public override object CreateFromString(string input) => throw new ArgumentException(input, FullName);
    }

    /// <summary>
    /// A public property that one of this library's controls declares, read and written through
    /// reflection; it is a dependency property when the control declares the matching field.
    /// </summary>
    internal sealed class XamlMember : IXamlMember
    {
        private readonly System.Reflection.PropertyInfo _property;

        public XamlMember(System.Reflection.PropertyInfo property)
        {
            _property = property;
        }

        public string Name => _property.Name;
        public bool IsAttachable => false;
        public bool IsDependencyProperty => _property.DeclaringType.GetField(_property.Name + "Property") != null;
        public bool IsReadOnly => _property.SetMethod == null || !_property.SetMethod.IsPublic;
        public IXamlType TargetType => null;
        public IXamlType Type => new XamlSystemBaseType(_property.PropertyType.FullName, _property.PropertyType);
        public object GetValue(object instance) => _property.GetValue(instance);
        public void SetValue(object instance, object value) => _property.SetValue(instance, value);
    }
}
