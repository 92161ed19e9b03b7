/*
 * Hides ObjectToActivate at start. Then, each frame while MapNav reports ready, it eases preError
 * toward the GPS accuracy and passes it to the animator's "error" float.
 */
using UnityEngine;

public class ActivateOnGPSFix : MonoBehaviour {
    public GameObject ObjectToActivate;
    public Animator Anim;

    private MapNav gps;

    public float error;
    private float preError;

    private void Awake()
    {
        gps = GameObject.FindGameObjectWithTag("GameController").GetComponent<MapNav>();
    }

    // Use this for initialization
    void Start () {
        ObjectToActivate.SetActive(false);
    }
	

    // Update is called once per frame
    void Update () {
		if (gps.ready)
		{
			// With simulated GPS, error keeps the value set in the inspector.
			if (!gps.simGPS)
			{
				error = gps.accuracy;
			}
			// Lerp by deltaTime closes a fraction of the gap each frame. For example, going from 0
			// toward 50 with a 0.02 s frame gives 1.
			preError = Mathf.Lerp(preError, error, Time.deltaTime);

			Anim.SetFloat("error",preError);
		}
	}
}
