/*
 * At Start, logs the assigned object to the console as indented JSON.
 */
using UnityEngine;

public class JSONWriter : MonoBehaviour
{
    public Object DataToSerialize;

    void Start()
    { 
        print(JsonUtility.ToJson(DataToSerialize, true));
    }
}
