/*
 * Shows the explanatory text only while the user's pin collection is empty, rechecking on Start
 * and on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExplainIfNoPins : MonoBehaviour {

	public Text text;

	// Use this for initialization
	void Start () {
		deactivateIfNeeded();
	}
	
	void OnEnable () {
		deactivateIfNeeded();
	}

	void deactivateIfNeeded()
	{
		if (UserPinsCollection.GetPins().Count > 0)
		{
			text.gameObject.SetActive(false);
		}
		else
		{
			text.gameObject.SetActive(true);
		}
	}
}
