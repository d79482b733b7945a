/*
 * Lets UI events call a public GameManager method, named by MethodName, through reflection. The
 * method can be called with no argument, with one forwarded value, or with an input string that is
 * optionally parsed to int. Each call looks the method up by name on the game manager's runtime
 * type.
 */
using UnityEngine;

public class GameManagerAction : MonoBehaviour {
    public string MethodName;
    public bool ConvertToInt;

    public void Action() {
        System.Type thisType = GameManager.Instance.GetType();
        // GetMethod(name) matches public methods and throws AmbiguousMatchException when the name
        // is overloaded, so the target needs a single signature.
        System.Reflection.MethodInfo theMethod = thisType.GetMethod(MethodName);
        theMethod.Invoke(GameManager.Instance, new object[] {});
    }

    public void ActionObject(object value) {
        System.Type thisType = GameManager.Instance.GetType();
        System.Reflection.MethodInfo theMethod = thisType.GetMethod(MethodName);
        theMethod.Invoke(GameManager.Instance, new object[] { value });
    }

    /// <summary>
    /// The typed wrappers let Unity events with a string, int or bool parameter bind here; each one
    /// boxes the value and forwards it to ActionObject.
    /// </summary>
    public void ActionStr(string value) {
        ActionObject(value);
    }

    public void ActionInt(int value) {
        ActionObject(value);
    }

    public void ActionBool(bool value) {
        ActionObject(value);
    }

    public void ValueChanged(string value) {
        System.Type thisType = GameManager.Instance.GetType();
        System.Reflection.MethodInfo theMethod = thisType.GetMethod(MethodName);
        
        // Example: "42" invokes the method with 42, while "abc" or "99999999999" is caught and
        // nothing is invoked.
        if (ConvertToInt) {
            try {
                int converted = int.Parse(value);
                theMethod.Invoke(GameManager.Instance, new object[] { converted });
            } catch (System.FormatException) {
                // Oops, invalid format.
            } catch (System.OverflowException) {
                // Oops, overflow!!
            }
        } else {
            theMethod.Invoke(GameManager.Instance, new object[] { value });
        }
    }

    private void TestMethod() {
        System.Type thisType = GameManager.Instance.GetType();
        System.Reflection.MethodInfo theMethod = thisType.GetMethod(MethodName);
    }

    private void Start() {
        TestMethod();
    }
}
