/*
 * Drives the follow-player button and the GPS accuracy circle. Each frame, Update reads MapNav
 * readiness and the device location permission. It then swaps the button sprite between Follow,
 * Unfollow and Unavailable, eases the circle toward a size derived from GPS accuracy, and cancels
 * camera following when GPS is unavailable. StartFollowingPlayer is the button action that toggles
 * ISRTSCamera following onto this object's transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowPlayer : MonoBehaviour
{
	public ISRTSCamera cam;
	public Button FollowButton;
	public Image FollowButtonImage;
	public Sprite Follow;
	public Sprite Unfollow;
	public Sprite Unavailable;
	public Text FollowButtonLabel;

	public GameObject Visual;
	public GameObject ScaledCircle;
	private Color ActiveColor = new Color(1f, 1f, 1f, 1f);
	private Color InactiveColor = new Color(1f, 1f, 1f, 0.5f);

	private Vector3 targetScale = new Vector3();
	private float lastGPSAccuracy;
	private float scaleTimer;

	private MapNav gps;

	private bool prevStatus;
	private bool currentStatus;
	private bool prevCamFollowingTarget;
	private bool prevReady = true;
	private bool prevFollowing = true;

    void Awake()
    {
		// Requires an object tagged GameController that carries a MapNav component; gps is then
		// read every frame.
		gps = GameObject.FindGameObjectWithTag("GameController").GetComponent<MapNav>();
	}

	public void StartFollowingPlayer()
	{
		// Acts as a toggle: if the camera already follows, it stops and shows Unfollow; otherwise
		// it follows this transform and shows Follow.
		currentStatus = (gps.ready && Input.location.isEnabledByUser);

		if (currentStatus)
		{
			if (cam.followingTarget)
			{
				cam.CancelFollow();
				FollowButtonImage.sprite = Unfollow;
			}
			else
			{
				cam.Follow(gameObject.transform);
				FollowButtonImage.sprite = Follow;

				AudioManager.Instance.PlayTarget();
			}
		}
		else
		{
			FollowButtonImage.sprite = Unavailable;
		}
	}


	void Update () 
	{
		currentStatus = (gps.ready && Input.location.isEnabledByUser);

		// change color
		if (currentStatus != prevStatus)
		{
			// Also runs on the first ready frame, since prevStatus starts false. An accuracy of 20
			// gives 20/1.6430769 ≈ 12.2, and 200 gives ≈ 121.7, which is clamped to 90.
			float accuracyScale = (gps.accuracy / 1.6430769f);
			targetScale = Vector3.one * Mathf.Clamp(accuracyScale, 7.5f, 90f);
			scaleTimer = 0f;

			prevStatus = currentStatus;

			if (currentStatus)
			{
				if (cam.followingTarget)
				{
					FollowButtonImage.sprite = Follow;
				}
				else
				{
					FollowButtonImage.sprite = Unfollow;
				}
			}
			else
			{
				FollowButtonImage.sprite = Unavailable;
			}
		}


		if (currentStatus) // everything checks for player going off the map, or camera prematurly stopping the following
		{
			// resize circle if accuracy change
			if ((int)lastGPSAccuracy != (int)gps.accuracy)
			{
				// The check above compares whole units, so sub-unit jitter in accuracy does not
				// restart the easing.
				float accuracyScale = (gps.accuracy / 1.6430769f);
				targetScale = Vector3.one * Mathf.Clamp(accuracyScale, 7.5f, 90f);
				scaleTimer = 0f;
				lastGPSAccuracy = gps.accuracy;
			}
		}
		else
		{
			// While GPS is unavailable the circle shrinks to nothing and following is stopped.
			targetScale = Vector3.zero;

			// follow
			if (cam.followingTarget) { cam.CancelFollow(); }
		}

		// Lerps from the current scale while scaleTimer rises to 1, so the circle reaches
		// targetScale within about one second of a reset.
		ScaledCircle.transform.localScale = Vector3.Lerp(ScaledCircle.transform.localScale, targetScale, scaleTimer);
		scaleTimer += Time.deltaTime;
		scaleTimer = Mathf.Clamp01(scaleTimer);


		// check for change of visual when player is worldmapclamped
		if (prevCamFollowingTarget != cam.followingTarget && currentStatus)	// also had to check if gps is still on
		{
			// Catches the camera starting or stopping following on its own, outside
			// StartFollowingPlayer.
			if (cam.followingTarget)
			{
				FollowButtonImage.sprite = Follow;
			}
			else
			{
				FollowButtonImage.sprite = Unfollow;
			}
		}

		prevCamFollowingTarget = cam.followingTarget;
	}
}
