/*
 * Once per second, starting after one second, writes the parent Lifecycle's remaining time as
 * mm:ss.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CountdownTimer : MonoBehaviour
{
    Lifecycle lifecycle;
    Text text;

    void Awake()
    {
        lifecycle = GetComponentInParent<Lifecycle>();	
        text = GetComponent<Text>();
    }
	
    void Start(){
        InvokeRepeating("updateTimer", 1, 1);
    }

	void Update () {	
	}

    void updateTimer(){
		// Adding 500 ms rounds to the nearest second: 1,499 ms shows 00:01 and 1,500 ms shows
		// 00:02.
		TimeSpan t = TimeSpan.FromMilliseconds(lifecycle.GetRemainingTime() + 500);
        text.text = t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
    }
}
