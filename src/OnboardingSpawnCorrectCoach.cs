using UnityEngine;

// Spawns a prefab, then will always be the only coach in the game. this will be persistent from the last
// time if rejoined the game after pressing yes or no
public class OnboardingSpawnCorrectCoach : MonoBehaviour
{
    public GameObject Coach_M_prefab;
    public GameObject Coach_F_prefab;

    /// <summary>
    /// Static, so the coach outlives the component instance that spawned it.
    /// </summary>
    public static GameObject SpawnedCoach;

    // Use this for initialization
    void Awake() {
        if (SpawnedCoach == null)
        {
            UserSettings settings = new UserSettings();
            // Reads the saved settings directly from DataSaver. A null result falls back to
            // defaults.
            DataSaver.LoadUserSettings(ref settings);

            if (settings == null)
            {
                settings = new UserSettings();
            }

            GameObject spawnedCoach = null;

            // Any other Coach value leaves SpawnedCoach null, so the next Awake tries again.
            switch (settings.Coach)
            {
                case Coach.F:
                    spawnedCoach = Instantiate(Coach_F_prefab, transform);
                    break;

                case Coach.M:
                    spawnedCoach = Instantiate(Coach_M_prefab, transform);
                    break;
            }

            SpawnedCoach = spawnedCoach;
        }
        else
        {
            // Later instances adopt the existing coach instead of spawning a second one. If its
            // parent is destroyed, Unity's null check makes the next Awake respawn it.
            SpawnedCoach.transform.SetParent(gameObject.transform);
        }
    }

    /// <summary>
    /// We set the active coach back to its parent, which is this
    /// </summary>
    private void OnEnable()
    {
        // Re-parents whenever this object is re-enabled.
        if (SpawnedCoach != null)
        {
            SpawnedCoach.transform.SetParent(gameObject.transform);
        }
    }
}
