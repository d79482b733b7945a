/*
 * Invokes the inspector-set UnityEvent in each frame where the key named by the Key string goes
 * down.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventOnKey : MonoBehaviour
{
	public string Key;
	
	public UnityEvent Event;

	void UpdateInput()
	{
		if (Input.GetKeyDown(Key))
		{
			this.Event.Invoke();
		}
	}

	void Update()
	{
		UpdateInput();
	}
}
