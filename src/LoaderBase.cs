using System;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Reflection;

/// <summary>
/// We create a specific subclass of this that takes care of specifics for
/// the loader, but there is a base class for which this object binds
/// a GameObject to another method to allow it to load data onto a specified
/// behavior.
/// </summary>
public abstract class LoaderBase : MonoBehaviour
{
    /// <summary>
    /// Applies the behaviour that this will add it data to.
    /// </summary>
    public MonoBehaviour DependantBehaviour;

    /// <summary>
    /// Indicates the name of the property so that there can be more than
    /// one of the same type of property and they can have different names.
    /// </summary>
    public string PropertyName;

    /// <summary>
    /// Gets the value to retrieve.
    /// </summary>
    /// <returns>The value to retrieve.</returns>
    protected abstract object GetValue();

    /// <summary>
    /// Reloads the screen data from the GameManager.
    /// </summary>
    public void Reload()
    {
        if (DependantBehaviour == null)
        {
            throw new ArgumentException("Dependant behaviour is missing.");
        }

        object value = GetValue();
        // Matching is done by the runtime type of the value, so the target member may be a base
        // type or interface.
        Type t = value.GetType();

        FieldInfo fieldInfo = null;
        PropertyInfo propertyInfo = null;
        int foundProperties = 0;
        
        FieldInfo[] fieldInfos = DependantBehaviour.GetType().GetFields();
        foreach (var info in fieldInfos)
        {
            if (info.FieldType.IsAssignableFrom(t))
            {
                // With no PropertyName, exactly one public member of a matching type must exist,
                // or an exception is thrown.
                if (PropertyName == null || PropertyName.Length == 0 ||
                    info.Name == PropertyName)
                {
                    fieldInfo = info;
                    foundProperties += 1;
                }
            }
        }

        PropertyInfo[] propertyInfos = DependantBehaviour.GetType().GetProperties();
        foreach (var info in propertyInfos)
        {
            if (info.PropertyType.IsAssignableFrom(t))
            {
                if (PropertyName == null || PropertyName.Length == 0 ||
                    info.Name == PropertyName)
                {
                    propertyInfo = info;
                    foundProperties += 1;
                }
            }
        }

        if (foundProperties == 0)
        {
            if (PropertyName == null || PropertyName.Length == 0)
            {
                throw new ArgumentException("No field / property of type '" +
                    t.Name + "' was found on specified behaviour.");
            }
            else
            {
                throw new ArgumentException("No field / property named '" +
                    PropertyName + "' of type '" +
                    t.Name + "' was found on a specified behaviour.");
            }
        }
        else if (foundProperties > 1)
        {
            throw new ArgumentException("Multiple properties / fields of type '" +
                t.Name + "' were found on a specified behaviour. " +
                "Specify PropertyName.");
        }
        else
        {
            if (fieldInfo != null)
            {
                fieldInfo.SetValue(DependantBehaviour, value);
            }
            else
            {
                propertyInfo.SetValue(DependantBehaviour, value, null);
            }
        }
    }

    /// <summary>
    /// Binding happens in Awake, so the value is read again each time a scene with this loader
    /// loads.
    /// </summary>
    void Awake()
    {
        Reload();
    }
}
