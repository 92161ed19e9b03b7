/*
 * Stores app state as pretty-printed UTF-8 JSON text files in a "data" folder under
 * Application.persistentDataPath, at data/<name>.txt. The generic saveData, loadData and
 * deleteData do the file work. Typed wrappers map user settings, login infos and per-question data
 * onto fixed names or names built from an ID. The pin collection has its own path: on save it
 * gathers PinData from UserPinsCollection into a JSON array, and on load it rebuilds pin objects
 * from the matching prefabs. Exceptions from file reads, writes and deletes are caught and logged
 * as warnings.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;
using System;

public static class DataSaver
{
	/// <summary>
	/// These are base names only; each path is built as persistentDataPath/data/&lt;name&gt;.txt.
	/// </summary>
	private static string userPinsCollectionFilename = "UserPinsCollection";
    private static string userSettingsFilename = "UserSettings";
    private static string userLoginInfosFilename = "UserInfos";
	
	/// <summary>
	/// Keeps LoadUserPinsCollection from creating its pin objects more than once per run, because
	/// every load instantiates a new object for each stored pin.
	/// </summary>
	private static bool alreadyLoaded = false;

	#region Generic Save/Load functions
	/// <summary>
	/// Saves the data.
	/// </summary>
	/// <param name="dataToSave">Data to save.</param>
	/// <param name="dataFileName">Data file name.</param>
	/// <typeparam name="T">Whatever data type to save into file.</typeparam>
	public static void saveData<T>(T dataToSave, string dataFileName) 
	{
		string dataPath = Path.Combine(Application.persistentDataPath, "data");
		dataPath = Path.Combine(dataPath, dataFileName + ".txt");
		// The second ToJson argument turns on indented output; the text is then encoded as UTF-8
		// bytes for the write.
		string jsonData = JsonUtility.ToJson(dataToSave, true);
		byte[] jsonByte = Encoding.UTF8.GetBytes(jsonData);
		
		// Creates the data folder on the first save. The write below replaces any existing file
		// with the same name.
		if (!Directory.Exists(Path.GetDirectoryName(dataPath))) 
		{
			Directory.CreateDirectory(Path.GetDirectoryName(dataPath));
		}
		
		try 
		{
			File.WriteAllBytes(dataPath, jsonByte);
			Debug.Log("Saved Data to: " + dataPath.Replace("/", "\\"));
		}
		catch(Exception e) 
		{
			Debug.LogWarning("Failed To PlayerInfo Data to: " + dataPath.Replace("/", "\\"));
			Debug.LogWarning("Error: " + e.Message);
		}
	}
	
	/// <summary>
	/// Loads the data.
	/// </summary>
	/// <param name="dataFileName">Data file name.</param>
	/// <typeparam name="T">Whatever data type to load into.</typeparam>
	public static T loadData<T>(string dataFileName) 
	{
		string dataPath = Path.Combine(Application.persistentDataPath, "data");
		dataPath = Path.Combine(dataPath, dataFileName + ".txt");

		// A missing folder or file returns default(T), which is null for class types;
		// LoadQuestionViewCount checks for that null.
		if (!Directory.Exists(Path.GetDirectoryName(dataPath))) {
			Debug.LogWarning("Directory does not exist");
            return default(T);
		}
		
		if (!File.Exists (dataPath)) {
            return default(T);
		}
		
		byte[] jsonByte = null;
		try {
			jsonByte = File.ReadAllBytes(dataPath);
			Debug.Log("Loaded Data from: " + dataPath.Replace("/", "\\"));
		}
		catch(Exception e) {
			Debug.LogWarning("Failed To Load Data from: " + dataPath.Replace("/", "\\"));
			Debug.LogWarning("Error: " + e.Message);
		}

		string jsonData = Encoding.UTF8.GetString(jsonByte);
        
        // JsonUtility creates a fresh T and fills only the fields found in the JSON, so fields
        // missing from the file keep T's initial values.
        object load = JsonUtility.FromJson<T>(jsonData);
        return (T)Convert.ChangeType(load, typeof(T));
	}

    /// <summary>
    /// Returns true only when the file existed and File.Delete completed. A missing folder or file
    /// returns false without throwing.
    /// </summary>
    public static bool deleteData(string dataFileName)
    {
        bool result = false;

        string dataPath = Path.Combine(Application.persistentDataPath, "data");
        dataPath = Path.Combine(dataPath, dataFileName + ".txt");

        if (!Directory.Exists(Path.GetDirectoryName(dataPath)))
        {
            Debug.LogWarning("Directory does not exist: " + dataPath);
            return false;
        }

        if (!File.Exists(dataPath))
        {
            Debug.Log("File does not exist");
            return false;
        }
        
        try
        {
            File.Delete(dataPath);
            Debug.Log("Data deleted from: " + dataPath.Replace("/", "\\"));
            result = true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed To Delete Data: " + e.Message);
        }

        return result;
    }
    #endregion

    
    #region UserPinsCollection Save/Load functions
    /// <summary>
    /// Copies the PinData of each pin in UserPinsCollection into an array and writes it with
    /// JsonHelper instead of saveData, because JsonUtility.ToJson does not serialize a bare array.
    /// </summary>
    public static void SaveUserPinsCollection()
    {
        List<PinData> tmpList = new List<PinData>();
        List<Pin> pins = UserPinsCollection.GetPins();
        foreach (Pin p in pins)
        {
            tmpList.Add(p.PinData);
        }


        string dataPath = Path.Combine(Application.persistentDataPath, "data");
        dataPath = Path.Combine(dataPath, userPinsCollectionFilename + ".txt");

        string jsonData = JsonHelper.ToJson<PinData>(tmpList.ToArray(), true);
        byte[] jsonByte = Encoding.UTF8.GetBytes(jsonData);

        if (!Directory.Exists(Path.GetDirectoryName(dataPath)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(dataPath));
        }

        try
        {
            File.WriteAllBytes(dataPath, jsonByte);
            Debug.Log("Saved Data to: " + dataPath.Replace("/", "\\"));
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed To PlayerInfo Data to: " + dataPath.Replace("/", "\\"));
            Debug.LogWarning("Error: " + e.Message);
        }
    }

    /// <summary>
    /// For each stored PinData, instantiates the UserPinsCollection prefab that matches its Name
    /// under PinsButtonsParent, then gives the new Pin the stored data. UserPinsCollection.Instance
    /// must exist before this is called.
    /// </summary>
    public static void LoadUserPinsCollection()
    {
		// The flag is set before the folder and file checks, so later calls do nothing even when
		// this first call returns early with nothing loaded.
		if(alreadyLoaded)
			return;

		alreadyLoaded = true;

        string dataPath = Path.Combine(Application.persistentDataPath, "data");
        dataPath = Path.Combine(dataPath, userPinsCollectionFilename + ".txt");

        if (!Directory.Exists(Path.GetDirectoryName(dataPath)))
        {
            Debug.LogWarning("Directory does not exist: " + dataPath);
            return;
        }

        if (!File.Exists(dataPath))
        {
            Debug.Log("File does not exist");
            return;
        }

        byte[] jsonByte = null;
        try
        {
            jsonByte = File.ReadAllBytes(dataPath);
            Debug.Log("Loaded Data from: " + dataPath.Replace("/", "\\"));
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed To Load Data from: " + dataPath.Replace("/", "\\"));
            Debug.LogWarning("Error: " + e.Message);
        }

        string jsonData = Encoding.UTF8.GetString(jsonByte);
        PinData[] tmpList = JsonHelper.FromJson<PinData>(jsonData);
        if (tmpList != null)
        {
            foreach (PinData p in tmpList)
            {
                GameObject tmpPin = null;
                switch (p.Name)
                {
                    case Names.Jersey:
                        tmpPin = GameObject.Instantiate(UserPinsCollection.Instance.Jersey, UserPinsCollection.Instance.PinsButtonsParent.transform);
                        break;
                    case Names.Rings:
                        tmpPin = GameObject.Instantiate(UserPinsCollection.Instance.Rings, UserPinsCollection.Instance.PinsButtonsParent.transform);
                        break;
                    case Names.Snowflake:
                        tmpPin = GameObject.Instantiate(UserPinsCollection.Instance.Snowflake, UserPinsCollection.Instance.PinsButtonsParent.transform);
                        break;
                    case Names.Snowglobe:
                        tmpPin = GameObject.Instantiate(UserPinsCollection.Instance.Snowglobe, UserPinsCollection.Instance.PinsButtonsParent.transform);
                        break;
                    case Names.Snowman:
                        tmpPin = GameObject.Instantiate(UserPinsCollection.Instance.Snowman, UserPinsCollection.Instance.PinsButtonsParent.transform);
                        break;
                    case Names.Excellence:
                        tmpPin = GameObject.Instantiate(UserPinsCollection.Instance.Excellence, UserPinsCollection.Instance.PinsButtonsParent.transform);
                        break;
                    case Names.Friendship:
                        tmpPin = GameObject.Instantiate(UserPinsCollection.Instance.Friendship, UserPinsCollection.Instance.PinsButtonsParent.transform);
                        break;
                    case Names.Respect:
                        tmpPin = GameObject.Instantiate(UserPinsCollection.Instance.Respect, UserPinsCollection.Instance.PinsButtonsParent.transform);
                        break;
                    case Names.Olympian:
                        tmpPin = GameObject.Instantiate(UserPinsCollection.Instance.Olympian, UserPinsCollection.Instance.PinsButtonsParent.transform);
                        break;
                    case Names.Pavilion:
                        tmpPin = GameObject.Instantiate(UserPinsCollection.Instance.Pavilion, UserPinsCollection.Instance.PinsButtonsParent.transform);
                        break;
                }

                // Replaces the prefab's default PinData with the saved state, such as which pieces
                // are obtained.
                tmpPin.GetComponent<Pin>().PinData = p;


            }
            
        }
    }

    /// <summary>
    /// Creates the "Cap" pin from Resources under UserPinsCollection and marks it new and
    /// unclaimed, with its first piece obtained.
    /// </summary>
    private static void loadDefaultInitialPin()
    {
        GameObject tmpGo = GameObject.Instantiate(Resources.Load("Cap", typeof(GameObject)), UserPinsCollection.Instance.gameObject.transform) as GameObject;
        PinData tmpPinData = tmpGo.GetComponent<Pin>().PinData;

        tmpPinData.New = true;
        tmpPinData.Claimed = false;
        tmpPinData.FreshlyArrivedInCollection = false;
        tmpPinData.Pieces[0].Obtained = true;

        // UniqueID follows the ID_iteration_Name_timestamp layout used by Lifecycle.activate, with
        // fixed values in the first two parts and the UTC time formatted as yyyyMMddHHmmss.
        tmpPinData.UniqueID =  (999).ToString() + "_" + 0.ToString() + "_" + tmpPinData.Name + "_" + System.DateTime.UtcNow.ToString("yyyyMMddHHmmss");
    }
    #endregion




    #region Quiz Save/Load functions
    /// <summary>
    /// Both calls write the same file, "q" followed by the ID. What remains is the whole
    /// QuestionData, and LoadQuestionViewCount reads its DisplayCounter back.
    /// </summary>
    public static void SaveQuestionViewCount(QuestionData question)
    {
        saveData(question.DisplayCounter, "q" + question.ID);
        saveData(question, "q" + question.ID);
    }

    /// <summary>
    /// Returns 0 for a question that has never been saved. For example, question 7 looks for
    /// q7.txt, finds nothing, and gets 0.
    /// </summary>
    public static int LoadQuestionViewCount(int questionID)
    {
        QuestionData loaded = loadData<QuestionData>("q" + questionID);
        if(loaded != null)
            return loaded.DisplayCounter;
        else
            return 0;
    }
    #endregion

    
    #region UserInfos Save/Load functions
	
	/// <summary>
	/// Updates the in-memory copy on UserSettingsManager before writing, so that copy changes even
	/// if the file write fails.
	/// </summary>
	public static void SaveUserLoginInfos(ServerData _data)
	{
        UserSettingsManager.Instance.userInfos = _data;
		saveData(_data, userLoginInfosFilename);
	}
	
	/// <summary>
	/// Overwrites _data with loadData's result, which is the default value when no file exists, so
	/// whatever the caller passed in is lost.
	/// </summary>
	public static void LoadUserLoginInfos(ref ServerData _data)
	{
		_data = loadData<ServerData>(userLoginInfosFilename);
	}
	#endregion
	
	
	#region UserSettings Save/Load functions
	
	public static void SaveUserSettings(UserSettings _settings)
	{
		saveData(_settings, userSettingsFilename);
	}
	
	/// <summary>
	/// Same rule as for login infos: when there is no file, _settings becomes the default value.
	/// </summary>
	public static void LoadUserSettings(ref UserSettings _settings)
	{
		_settings = loadData<UserSettings>(userSettingsFilename);
	}
	#endregion
}
