/*
 * Switches a menu between four views (map, links, settings and collection) by toggling the button
 * and GameObject groups for each view, and sets up the map and camera for whichever map the user
 * settings select. Start disables the map button, turns the map on and starts Bluetooth. Each GoTo
 * method enables three buttons, disables the current one, hides the other groups and plays a
 * page-turn sound. PrevScene is shared state that only the map and collection methods write, so
 * the links and settings views can find what to hide and GoToPrevScene can return there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuNavigation : GenericSingletonClass<MenuNavigation> {

    public ISRTSCamera cam;
    public GameObject GLV, PLV;
    public List<Hotspot> GLV_Hotspots, PLV_Hotspots;
    public List<GameObject> MapSceneObjects, LinksSceneObjects, SettingsSceneObjects, CollectionSceneObjects;
    public Button MapButton, LinksButton, SettingsButton, CollectionButton;

    /// <summary>
    /// Only GoToMapScene and GoToPinsCollectionScene assign this field. Opening links or settings
    /// leaves it naming the last map or collection view.
    /// </summary>
    public ComingFroms PrevScene;
    public enum ComingFroms { Map, Links, Settings, Collection }

    // Use this for initialization
    void Start() {
        // The map is the first view shown, so its own button starts disabled like in GoToMapScene.
        MapButton.interactable = false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SetActiveMap();
        BluetoothState.EnableBluetooth();
        BluetoothState.Init();
    }
    /// <summary>
    /// Reopens the view named by PrevScene. Because the links and settings methods never set it,
    /// this lands on the map or the collection.
    /// </summary>
    public void GoToPrevScene() {

        switch (PrevScene) {
            case ComingFroms.Map:
                GoToMapScene();
                break;

            case ComingFroms.Links:
                GoToLinksScene();
                break;

            case ComingFroms.Settings:
                GoToSettingsScene();
                break;

            case ComingFroms.Collection:
                GoToPinsCollectionScene();
                break;
        }
    }

    /// <summary>
    /// Hides every other group instead of only the one named by PrevScene, so it works from any
    /// view.
    /// </summary>
    public void GoToMapScene() {
        MapButton.interactable = false;
        LinksButton.interactable = true;
        SettingsButton.interactable = true;
        CollectionButton.interactable = true;
        
        foreach (GameObject obj in LinksSceneObjects)
            obj.SetActive(false);

        foreach (GameObject obj in SettingsSceneObjects)
            obj.SetActive(false);

        foreach (GameObject obj in CollectionSceneObjects)
            obj.SetActive(false);

        foreach (GameObject obj in MapSceneObjects)
            obj.SetActive(true);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        AudioManager.Instance.PlayPageTurn();
        PrevScene = ComingFroms.Map;
    }

    /// <summary>
    /// Reads the map choice from the user settings. It shows that map and its hotspots and hides
    /// the other's. Any other Maps value changes no objects, but the camera steps still run.
    /// </summary>
    public void SetActiveMap() {
        switch (UserSettingsManager.Instance.Settings().Map) {
            case Maps.GLV:
                PLV.SetActive(false);
                GLV.SetActive(true);

                foreach (var hotspot in PLV_Hotspots)
                    hotspot.gameObject.SetActive(false);

                foreach (var hotspot in GLV_Hotspots)
                    hotspot.gameObject.SetActive(true);
                break;

            case Maps.PLV:
                PLV.SetActive(true);
                GLV.SetActive(false);

                foreach (var hotspot in PLV_Hotspots)
                    hotspot.gameObject.SetActive(true);

                foreach (var hotspot in GLV_Hotspots)
                    hotspot.gameObject.SetActive(false);

                break;
        }
        // Bounds are set before the camera jumps to its start pose, so the new pose is checked
        // against the chosen map's area.
        updateCameraBoundaries();
        setInitialCameraView();
    }
    /// <summary>
    /// Fixed start position, rotation and third InstantMove argument for each map. A map value
    /// other than GLV or PLV leaves the camera where it is.
    /// </summary>
    private void setInitialCameraView() {
        switch (UserSettingsManager.Instance.Settings().Map) {
            case Maps.GLV:
                Vector3 tpos = new Vector3(-170f, 0, -300f);
                Vector3 trot = new Vector3(56.038f, -2.6f, 0);
                cam.InstantMove(tpos, trot, 0.327f);
                break;

            case Maps.PLV:
                tpos = new Vector3(85f, 0, -25f);
                trot = new Vector3(59.046f, -56.6f, 0);
                cam.InstantMove(tpos, trot, 0.377f);
                break;
        }
    }

    // Update is called once per frame
    void Update() {
        // In Unity the Android back button also reports as Escape, so it quits the app too.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }

    void updateCameraBoundaries() {
        // Worked example: scrollValue 0.8 gives (1 - 0.8) * 3 = 0.6. Then GLV's x bound becomes
        // ±114 around the map. scrollValue 0 gives 3, clamped to 1. scrollValue 0.97 gives 0.09,
        // clamped to 0.1.
        var camSpeed = 1f - cam.scrollValue;
        camSpeed *= 3f;
        camSpeed = Mathf.Clamp(camSpeed, 0.1f, 1f);
        switch (UserSettingsManager.Instance.Settings().Map) {
            case Maps.GLV:
                // The bound's y limits are taken from the map's world z, because the camera moves
                // over the ground plane.
                cam.bound.xMin = GLV.transform.position.x + -190 * camSpeed;
                cam.bound.xMax = GLV.transform.position.x + 190 * camSpeed;
                cam.bound.yMin = GLV.transform.position.z + -380 * camSpeed;
                cam.bound.yMax = GLV.transform.position.z + 330 * camSpeed;
                break;

            case Maps.PLV:
                cam.bound.xMin = PLV.transform.position.x + -220 * camSpeed;
                cam.bound.xMax = PLV.transform.position.x + 500 * camSpeed;
                cam.bound.yMin = PLV.transform.position.z + -320 * camSpeed;
                cam.bound.yMax = PLV.transform.position.z + 250 * camSpeed;
                break;
        }
        // A zero move right after the bounds change, made with the new limits in place.
        cam.Move(Vector3.zero, 0);
    }

    public void GoToLinksScene() {
        MapButton.interactable = true;
        LinksButton.interactable = false;
        SettingsButton.interactable = true;
        CollectionButton.interactable = true;

		// deactivate the origin scene game objects
		switch (PrevScene) {
			case ComingFroms.Map:
				foreach (GameObject obj in MapSceneObjects)
					obj.SetActive(false);
				break;
			case ComingFroms.Collection:
				foreach (GameObject obj in CollectionSceneObjects)
					obj.SetActive(false);
				break;
		}
        foreach (GameObject obj in SettingsSceneObjects)
            obj.SetActive(false);

        foreach (GameObject obj in LinksSceneObjects)
            obj.SetActive(true);

        AudioManager.Instance.PlayPageTurn();
    }

    public void GoToSettingsScene() {
        MapButton.interactable = true;
        LinksButton.interactable = true;
        SettingsButton.interactable = false;
        CollectionButton.interactable = true;

		// deactivate the origin scene game objects
		switch (PrevScene) {
			case ComingFroms.Map:
				foreach (GameObject obj in MapSceneObjects)
					obj.SetActive(false);
				break;
			case ComingFroms.Collection:
				foreach (GameObject obj in CollectionSceneObjects)
					obj.SetActive(false);
				break;
		}
        foreach (GameObject obj in LinksSceneObjects)
            obj.SetActive(false);

        foreach (GameObject obj in SettingsSceneObjects)
            obj.SetActive(true);

        AudioManager.Instance.PlayPageTurn();
    }

    /// <summary>
    /// Hides all three other groups, then records Collection so GoToPrevScene and the links and
    /// settings views return to or hide it.
    /// </summary>
    public void GoToPinsCollectionScene() {
        MapButton.interactable = true;
        LinksButton.interactable = true;
        SettingsButton.interactable = true;
        CollectionButton.interactable = false;

        foreach (GameObject obj in MapSceneObjects)
            obj.SetActive(false);

        foreach (GameObject obj in LinksSceneObjects)
            obj.SetActive(false);

        foreach (GameObject obj in SettingsSceneObjects)
            obj.SetActive(false);

        foreach (GameObject obj in CollectionSceneObjects)
            obj.SetActive(true);

		AudioManager.Instance.PlayPageTurn();
		PrevScene = ComingFroms.Collection;
    }
}
