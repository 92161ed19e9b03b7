/*
 * Each frame sets a radial Image's fill from the parent Lifecycle's age, squeezed into the arc
 * left after reserving 80°.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadialTimer : MonoBehaviour
{
    Lifecycle lifecycle;
    Image image;

    float spawnEvery;

    void Awake()
    {
        lifecycle = GetComponentInParent<Lifecycle>();	
        
        spawnEvery = lifecycle.Data.SpawnEvery() / 1000f;

        image = GetComponent<Image>();
    }

	void Update () {
		
        float reservedAngle = 80;
        float age = lifecycle.GetAge();

        // Scaling by 280/360 and adding 40/360 maps age 0 to about 0.111 and age 1 to about 0.889.
        age *= (360 - reservedAngle) / 360;
        age += reservedAngle/360 - reservedAngle/360 / 2;

        image.fillAmount = age;
	}
}
