/*
 * Forwards UI events to AudioManager.Instance by calling, through reflection, the public method
 * whose name is stored in MethodName. The call passes either no argument or the event's string,
 * int or float value. ValueChanged can first parse the string into an int when ConvertToInt is
 * set, so a text field can drive an int-taking method.
 */
using UnityEngine;
using System;
using System.Reflection;
using UnityEngine.UI;

public class AudioManagerAction : MonoBehaviour {
    public string MethodName;
    public bool ConvertToInt;

    public void Action() {
        Type type = AudioManager.Instance.GetType();
        // GetMethod with only a name finds a public method of that name; it throws if the name is
        // overloaded and returns null if none exists, so Invoke then fails.
        MethodInfo methodInfo = type.GetMethod(MethodName);
        methodInfo.Invoke(AudioManager.Instance, new object[]{ });
    }

    public void ActionStr(string value) {
        Type type = AudioManager.Instance.GetType();
        MethodInfo methodInfo = type.GetMethod(MethodName);
        methodInfo.Invoke(AudioManager.Instance, new object[]{ value });
    }

    public void ActionInt(int value) {
        Type type = AudioManager.Instance.GetType();
        MethodInfo methodInfo = type.GetMethod(MethodName);
        methodInfo.Invoke(AudioManager.Instance, new object[]{ value });
    }

    public void ActionFloat(float value) {
        Type type = AudioManager.Instance.GetType();
        MethodInfo methodInfo = type.GetMethod(MethodName);
        methodInfo.Invoke(AudioManager.Instance, new object[]{ value });
    }

    public void ValueChanged(string value) {
        Type type = AudioManager.Instance.GetType();
        MethodInfo methodInfo = type.GetMethod(MethodName);
        if (ConvertToInt) {
            // Int32.Parse turns "12" into 12 and throws on text such as "4.5".
            int intValue = Int32.Parse(value);
            methodInfo.Invoke(AudioManager.Instance, new object[]{ intValue });
        }
        else {
            methodInfo.Invoke(AudioManager.Instance, new object[]{ value });
        }
    }
    
    void TestMethod()
    {
        Type type = AudioManager.Instance.GetType();
        MethodInfo methodInfo = type.GetMethod(MethodName);
    }
    
    void Start() {
        TestMethod();
    }
}
