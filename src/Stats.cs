/*
 * Counts lifecycle events and pin rarities so the app's state can be inspected after many
 * iterations. Static totals are shared by every Stats instance, while the activation,
 * deactivation, iteration and per-rarity counts belong to one object. While enabled, it listens to
 * the Lifecycle component's activate and deactivate events. ChangePin adds a pin's rarity to both
 * the instance counter and the static counter.
 */
using UnityEngine;

/*
 * This class is mainly used for viewing the state of the app after we already run
 * X amount of iterations
 */
public class Stats : MonoBehaviour {
	/// <summary>
	/// Running totals across every Stats instance; nothing in this class resets them.
	/// </summary>
	[HideInInspector]
	public static int TotalCommonCount = 0;
	[HideInInspector]
	public static int TotalRareCount = 0;
	[HideInInspector]
	public static int TotalLegendaryCount = 0;
	[HideInInspector]
	public static int TotalChewbaca = 0;
	[HideInInspector]
	public static int TotalChewbacaSilver = 0;
	[HideInInspector]
	public static int TotalChewbacaGold = 0;
	[HideInInspector]
	public static int TotalBB8 = 0;
	[HideInInspector]
	public static int TotalBB8Gold = 0;
	[HideInInspector]
	public static int TotalBobaFett = 0;
	[HideInInspector]
	public static int TotalBobaFett_Gold = 0;
	[HideInInspector]
	public static int TotalR2D2 = 0;
	[HideInInspector]
	public static int TotalR2D2Silver = 0;
	[HideInInspector]
	public static int TotalYoda = 0;
	[HideInInspector]
	public static int TotalYodaSilver = 0;
	[HideInInspector]
	public static int TotalYodaGold = 0;

	private Lifecycle lifecycle;

	public int ActivationCount = 0;
	public int DeactivationCount = 0;

	public long IterationCount = 0;

	public bool PrintTotalsToConsole = false;

	// Use this for initialization
	void Awake () {
		// Fetched in Awake, which Unity runs before OnEnable, so the subscriptions below find the
		// component.
		lifecycle = gameObject.GetComponent<Lifecycle>();
	}

	void OnEnable () {
		lifecycle.ActivateEvent += onActivate;
		lifecycle.DeactivateEvent += onDectivate;
	}

	/// <summary>
	/// Unsubscribing mirrors OnEnable, so a disabled Stats stops receiving events and handlers are
	/// not added twice when it is re-enabled.
	/// </summary>
	void OnDisable () {
		lifecycle.ActivateEvent -= onActivate;
		lifecycle.DeactivateEvent -= onDectivate;
	}

	void Update () {
		// Prints one snapshot and then clears the flag; setting the flag again, for example from
		// the Inspector, prints another.
		if(PrintTotalsToConsole) {
			print("Total Iterations: " + IterationCount +
				"\n------------------------" +
				"\nTotal Common: " + TotalCommonCount +
				"\nTotal Rare: " + TotalRareCount +
				"\nTotal Legendary: " + TotalLegendaryCount +
				"\n------------------------" +
				"\nTotal Chewbaca: " + TotalChewbaca +
				"\nTotal BB8: " + TotalBB8 +
				"\nTotal Boba Fett: " + TotalBobaFett +
				"\nTotal R2D2: " + TotalR2D2 +
				"\nTotal Yoda: " + TotalYoda +
				"\n::" +
				"\nTotal Chewbaca Silver: " + TotalChewbacaSilver +
				"\nTotal R2D2 Silver: " + TotalR2D2Silver +
				"\nTotal Yoda Silver: " + TotalYodaSilver +
				"\n::" +
				"\nTotal Chewbaca Gold: " + TotalChewbacaGold +
				"\nTotal BB8 Gold: " + TotalBB8Gold +
				"\nTotal Boba Fett Gold: " + TotalBobaFett_Gold +
				"\nTotal Yoda Gold: " + TotalYodaGold +
				"\n::\n"
				);
			PrintTotalsToConsole = false;
		}
	}

	void onActivate () {
		ActivationCount++;
		// Activations and deactivations each count as one iteration, so IterationCount equals
		// ActivationCount plus DeactivationCount as long as these fields change only here.
		IterationCount++;
	}

	void onDectivate () {
		DeactivationCount++;
		IterationCount++;
	}

	public void ChangePin (Pin _pin) {
		// A rarity outside the three cases leaves every counter unchanged.
		switch (_pin.PinData.Rarity) {
		case PinRarity.Common:
			CommonCount++;
			TotalCommonCount++;
			break;
		case PinRarity.Rare:
			RareCount++;
			TotalRareCount++;
			break;
		case PinRarity.Legendary:
			LegendaryCount++;
			TotalLegendaryCount++;
			break;
		}
	}

	/// <summary>
	/// Per-instance counterpart of the static rarity totals, updated together with them in
	/// ChangePin.
	/// </summary>
	[HideInInspector]
	public int CommonCount = 0;

	[HideInInspector]
	public int RareCount = 0;

	[HideInInspector]
	public int LegendaryCount = 0;
}
