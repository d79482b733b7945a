using System;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Reflection;

/// <summary>
/// We pick out specific subclasses of this that nail down the type
/// of data that we load, but for instance LoaderBase.
/// </summary>
public abstract class ManagerLoaderBase : LoaderBase
{
    /// <summary>
    /// Indicates the property name to get from the manager from
    /// the subclass.
    /// </summary>
    public string ManagerPropertyName;

    /// <summary>
    /// Gets the manager.
    /// </summary>
    /// <returns>The manager</returns>
    protected abstract object GetManager();

    protected override object GetValue()
    {
        object manager = GetManager();
        Type t = manager.GetType();

        // Property is tried first, then field, then a method with no parameters. The first match
        // wins, unlike GameManagerLoader.
        PropertyInfo propertyInfo = t.GetProperty(ManagerPropertyName);
        if (propertyInfo != null)
        {
            return propertyInfo.GetValue(manager, null);
        }

        // If that doesn't work lets look for a field.
        FieldInfo fieldInfo = t.GetField(ManagerPropertyName);
        if (fieldInfo != null)
        {
            return fieldInfo.GetValue(manager);
        }

        // That doesn't work and we want a function with no parameters.
        MethodInfo methodInfo = t.GetMethod(ManagerPropertyName);
        if (methodInfo != null)
        {
            return methodInfo.Invoke(manager, new object[0]);
        }

        throw new ArgumentException("Could not find property or field named '" +
            ManagerPropertyName + "' on the manager object");
    }
}
