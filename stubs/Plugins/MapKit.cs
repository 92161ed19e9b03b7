// Stand-in for the GPS map kit's components (MapNav, GetDistance): MapNav reads the phone's
// location service (UnityEngine.Input.location) and places the player on the map in metres
// around an origin; GetDistance measures the map distance to a target.
using System;
using UnityEngine;

public class MapNav : MonoBehaviour
{
    public bool ready;
    public bool simGPS;
    public float accuracy;
    public Transform player;
    public float originLatitude;
    public float originLongitude;

    const double EarthRadius = 6378137.0;

    void Update()
    {
        if (simGPS) return;
        var location = Input.location;
        ready = location.isEnabledByUser && location.status == LocationServiceStatus.Running;
        if (!ready) return;
        var data = location.lastData;
        accuracy = data.horizontalAccuracy;
        if (player == null) return;
        double toRad = Math.PI / 180.0;
        double x = (data.longitude - originLongitude) * toRad * EarthRadius * Math.Cos(originLatitude * toRad);
        double z = (data.latitude - originLatitude) * toRad * EarthRadius;
        player.position = new Vector3((float)x, player.position.y, (float)z);
    }
}

public class GetDistance : MonoBehaviour
{
    public Transform target;
    public float totalDistance;

    void Update()
    {
        if (target == null) return;
        Vector3 a = transform.position, b = target.position;
        float dx = b.x - a.x, dz = b.z - a.z;
        totalDistance = (float)Math.Sqrt(dx * dx + dz * dz);
    }
}
