/*
 * Instantiates a random prefab from the list as a child of this object whenever the timer passes a
 * randomly drawn interval. Each car is destroyed CarsLifespan seconds after it spawns.
 */
using UnityEngine;
using System.Collections.Generic;

// Spawner for cars at random intervals.

public class CarSpawner : MonoBehaviour
{
    public List<GameObject> CarsPrefabs;
    public float timer;
    public float randomTime;
    public float CarsLifespan = 70;

    private void Start()
    {
        // With integer arguments the upper bound is exclusive, so this is always 2. The timer
        // starts equal to it, so the first car spawns on the first Update.
        timer = randomTime = Random.Range(2, 3);
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;

        if (timer >= randomTime)
        {
            var randomIndex = Random.Range(0, CarsPrefabs.Count);

            var carObject = Instantiate(CarsPrefabs[randomIndex], transform);
            Destroy(carObject, CarsLifespan);

            // Integer overload again: the next gap is a whole number from 2 to 12 seconds.
            randomTime = Random.Range(2, 13);
            timer = 0;
        }
    }


}
