namespace QuataTix.QuataTix_XamlTypeInfo
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class XamlTypeInfoProvider
    {
        private string[] _typeNameTable;
        
        private System.Type[] _typeTable;
        
        private System.Collections.Generic.List<Windows.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;
        
        private System.Collections.Generic.Dictionary<string, Windows.UI.Xaml.Markup.IXamlType> _xamlTypeCacheByName = new System.Collections.Generic.Dictionary<string, Windows.UI.Xaml.Markup.IXamlType>();
        
        private System.Collections.Generic.Dictionary<System.Type, Windows.UI.Xaml.Markup.IXamlType> _xamlTypeCacheByType = new System.Collections.Generic.Dictionary<System.Type, Windows.UI.Xaml.Markup.IXamlType>();
        
        private System.Collections.Generic.Dictionary<string, Windows.UI.Xaml.Markup.IXamlMember> _xamlMembers = new System.Collections.Generic.Dictionary<string, Windows.UI.Xaml.Markup.IXamlMember>();
        
        public Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByType(System.Type type)
        {
            Windows.UI.Xaml.Markup.IXamlType xamlType;
            if ((this._xamlTypeCacheByType.TryGetValue(type, out xamlType) == true))
            {
                return xamlType;
            }
            int typeMappingIndex = this.LookupTypeIndexByType(type);
            if ((typeMappingIndex != -1))
            {
                xamlType = this.CreateXamlType(typeMappingIndex);
            }
            XamlUserType userXamlType = xamlType as XamlUserType;
            if (((xamlType == null) 
                        || ((userXamlType != null) 
                        && (userXamlType.IsReturnTypeStub && (userXamlType.IsLocalType == false)))))
            {
                Windows.UI.Xaml.Markup.IXamlType metadataProviderType = this.CheckOtherMetadataProvidersForType(type);
                if ((metadataProviderType != null))
                {
                    if (((metadataProviderType.IsConstructible == true) 
                                || (xamlType == null)))
                    {
                        xamlType = metadataProviderType;
                    }
                }
            }
            if ((xamlType != null))
            {
                this._xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                this._xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
            }
            return xamlType;
        }
        
        public Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            if (((typeName == null) 
                        || (typeName == string.Empty)))
            {
                return null;
            }
            Windows.UI.Xaml.Markup.IXamlType xamlType;
            if ((this._xamlTypeCacheByName.TryGetValue(typeName, out xamlType) == true))
            {
                return xamlType;
            }
            int typeMappingIndex = this.LookupTypeIndexByName(typeName);
            if ((typeMappingIndex != -1))
            {
                xamlType = this.CreateXamlType(typeMappingIndex);
            }
            XamlUserType userXamlType = xamlType as XamlUserType;
            if (((xamlType == null) 
                        || ((userXamlType != null) 
                        && (userXamlType.IsReturnTypeStub && (userXamlType.IsLocalType == false)))))
            {
                Windows.UI.Xaml.Markup.IXamlType metadataProviderType = this.CheckOtherMetadataProvidersForName(typeName);
                if ((metadataProviderType != null))
                {
                    if (((metadataProviderType.IsConstructible == true) 
                                || (xamlType == null)))
                    {
                        xamlType = metadataProviderType;
                    }
                }
            }
            if ((xamlType != null))
            {
                this._xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                this._xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
            }
            return xamlType;
        }
        
        public Windows.UI.Xaml.Markup.IXamlMember GetMemberByLongName(string longMemberName)
        {
            if (((longMemberName == null) 
                        || (longMemberName == string.Empty)))
            {
                return null;
            }
            Windows.UI.Xaml.Markup.IXamlMember xamlMember;
            if ((this._xamlMembers.TryGetValue(longMemberName, out xamlMember) == true))
            {
                return xamlMember;
            }
            xamlMember = this.CreateXamlMember(longMemberName);
            if ((xamlMember != null))
            {
                this._xamlMembers.Add(longMemberName, xamlMember);
            }
            return xamlMember;
        }
    }
}
