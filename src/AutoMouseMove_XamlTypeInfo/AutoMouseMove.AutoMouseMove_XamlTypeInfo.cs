/*
 * Declares object-typed delegates for creating instances, reading and writing members, and filling
 * collections without compile-time types; CS0436 is silenced where these names clash with imported
 * types.
 */
#pragma warning disable CS0436

namespace AutoMouseMove.AutoMouseMove_XamlTypeInfo {
    internal delegate object Activator();
    
    /// <summary>
    /// Receives the raw string form and returns the object built from it.
    /// </summary>
    internal delegate object CreateFromStringMethod(string args);
    
    internal delegate object BoxInstanceMethod(object instance);
    
    internal delegate object Getter(object instance);
    
    internal delegate void Setter(object instance, object value);
    
    internal delegate void AddToCollection(object instance, object item);
    
    internal delegate void AddToDictionary(object instance, object key, object item);
    
    internal delegate void StaticInitializer();
}

#pragma warning restore CS0436
