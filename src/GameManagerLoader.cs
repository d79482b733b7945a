using System;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Reflection;

/// <summary>
/// This class allows you to retrieve property data from the GameManager
/// object in a way that causes a refresh on the screen between scene
/// loads because active scenes are destroyed.
/// </summary>
public class GameManagerLoader : LoaderBase
{
    /// <summary>
    /// Indicates that the value should be converted to a string.
    /// </summary>
    public bool ConvertToString;

    /// <summary>
    /// The property name to grab data from on the GameManager object.
    /// </summary>
    public string GameManagerPropertyName;

    /// <summary>
    /// Looks up a property, then a field, then a method with the same name. A later match
    /// overwrites an earlier one.
    /// </summary>
    protected override object GetValue()
    {
        GameManager gm = GameManager.Instance;
        Type t = GameManager.Instance.GetType();
        PropertyInfo propertyInfo = t.GetProperty(GameManagerPropertyName);

        object result = null;
        if (propertyInfo != null)
        {
            result = propertyInfo.GetValue(gm, null);
        }

        // You can also use a field because it is easier to read sometimes.
        FieldInfo fieldInfo = t.GetField(GameManagerPropertyName);
        if (fieldInfo != null)
        {
            result = fieldInfo.GetValue(gm);
        }

        // You can also use a method if you don't specify parameters.
        MethodInfo methodInfo = t.GetMethod(GameManagerPropertyName);
        if (methodInfo != null)
        {
            // Invoked with no arguments, so a method with parameters throws here.
            result = methodInfo.Invoke(gm, new object[0]);
        }

        // A null value is reported as missing, even when the member exists.
        if (result != null)
        {
            if (ConvertToString)
            {
                result = result.ToString();
            }
            return result;
        }

        throw new ArgumentException("Could not find property or field named '" +
            GameManagerPropertyName + "' on the game manager object");
    }
}
