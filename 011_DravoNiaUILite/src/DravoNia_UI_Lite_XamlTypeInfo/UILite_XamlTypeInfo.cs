/*
 * Delegate shapes XamlUserType stores for creating instances and adding items or key-value pairs;
 * Getter and Setter read and write instance values.
 */
namespace DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo
{
    internal delegate object Activator();
    internal delegate void AddToCollection(object instance, object item);
    internal delegate void AddToDictionary(object instance, object key, object item);

    internal delegate object Getter(object instance);
    internal delegate void Setter(object instance, object value);
}
#pragma warning restore 1591
