/*
 * Gives each hotspot a reproducible dice sequence. Awake seeds Unity's random generator with the
 * Hotspot ID, then pre-rolls 1000 spawn values followed by 1000 rarity values, each from 0 to 99.
 * Callers index these lists by iteration number, and rarity thresholds turn a rarity dice into
 * Common, Rare or Legendary before a pin of that rarity is picked.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomManager : MonoBehaviour {
	[SerializeField]
	private List<int> spawnDices;
	private List<int> rarityDices;
	private int lengthOfRandomGeneration = 1000;

	private void Awake () {
		Random.InitState(gameObject.GetComponent<Hotspot>().ID);

		spawnDices = new List<int>();
		rarityDices = new List<int>();
		for(int x = 0; x < lengthOfRandomGeneration; x++) {
			spawnDices.Add(Random.Range(0, 100));
		}
		for(int x = 0; x < lengthOfRandomGeneration; x++) {
			rarityDices.Add(Random.Range(0, 100));
		}
	}

	/*
	 * This get the n'th item of the pre-generated random list
	 */
	public int GetSpawnDice(long i) {
		// The index wraps every 1000 entries; e.g. i = 2345 reads entry 345.
		return spawnDices[(int)(i % spawnDices.Count)];
	}

	public int GetRarityDice(long i) {
		return rarityDices[(int)(i % rarityDices.Count)];
	}

	public Pin GetRandomPin(long _spawnIteration, int _commonChances, int _rareChances) {
		PinRarity rarity = getRandomRarity(_spawnIteration, _commonChances, _rareChances);
		return GetRandomPin(rarity);
	}

	public Pin GetRandomPin(PinRarity _rarity) {
		int count = 0;
		int randomItem = 0;
		switch (_rarity) {
		case PinRarity.Common:
			count = PinsDictionary.GetPins(PinRarity.Common).Count;
			// Draws from the global generator rather than the pre-rolled lists. Range's upper
			// bound is exclusive, so the index stays between 0 and count minus 1.
			randomItem = Random.Range(0, count);
			return PinsDictionary.GetPins(PinRarity.Common) [randomItem];
		case PinRarity.Rare:
			count = PinsDictionary.GetPins(PinRarity.Rare).Count;
			randomItem = Random.Range(0, count);
			return PinsDictionary.GetPins(PinRarity.Rare) [randomItem];
		case PinRarity.Legendary:
			count = PinsDictionary.GetPins(PinRarity.Legendary).Count;
			randomItem = Random.Range(0, count);
			return PinsDictionary.GetPins(PinRarity.Legendary) [randomItem];
		}
		return PinsDictionary.GetPins(PinRarity.Common) [0];
	}

	public PinRarity getRandomRarity(long _spawnIteration, int _commonChances, int _rareChances) {
		int dice = GetRarityDice(_spawnIteration);
		PinRarity rarity;
		// Thresholds are cumulative. With common 60 and rare 30, dice 0 to 59 gives Common, 60 to
		// 89 gives Rare, and 90 to 99 gives Legendary.
		if(dice < _commonChances) {
			rarity = PinRarity.Common;
		} else if(dice < _commonChances + _rareChances) {
			rarity = PinRarity.Rare;
		} else {
			rarity = PinRarity.Legendary;
		}
		return rarity;
	}
}
