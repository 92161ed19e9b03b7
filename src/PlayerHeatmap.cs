/*
 * Sends a PlayerPosition heatmap event, tagged with the current map, under three conditions: the
 * object has moved to a new whole-unit x/z cell, that cell lies inside ±2000, and at least
 * UpdateEvery seconds have passed since the last send.
 */
using UnityEngine;

public class PlayerHeatmap : MonoBehaviour
{
    public float UpdateEvery = 15f;

    float timer;
    int previousX;
    int previousZ;

    int x;
    int z;

    void Start()
    {
        // Starting the timer full lets the first qualifying move send at once.
        timer = UpdateEvery;
    }

    void Update()
    {
        timer += Time.deltaTime;

        // The int cast truncates toward zero, so 1.9 and -1.9 become 1 and -1.
        x = (int) this.transform.position.x;
        z = (int) this.transform.position.z;

        if (withinRange(x, -2000, 2000) && withinRange(z, -2000, 2000))
        {
            if (x != previousX || z != previousZ)
            {
                if (timer >= UpdateEvery)
                {
                    // Track the custom event
                    UnityAnalyticsHeatmap.HeatmapEvent.Send("PlayerPosition",
                        this.transform,
                        Time.realtimeSinceStartup,
                        new System.Collections.Generic.Dictionary<string, object>
                        {
                            {"Map", UserSettingsManager.Instance.Settings().Map}
                        });

                    timer = 0;
                }

                // Updated on every move, even when the timer blocked the send.
                this.previousX = x;
                this.previousZ = z;
            }
        }
    }

    bool withinRange(int value, int min, int max)
    {
        if (value >= min && value <= max)
        {
            return true;
        }

        return false;
    }
}
