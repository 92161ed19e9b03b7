/*
 * Holds a regex check that rejects null or whitespace-only input before matching, and a
 * MonoBehaviour whose methods load scenes by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Utility
{
    public static bool CheckIsFormat(string strRegex, string strValue)
    {
        if (strValue != null && strValue.Trim() != string.Empty)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(strRegex);
            if (regex.IsMatch(strValue))
            {
                return true;
            }
            return false;
        }
        return false;
    }
    public static bool CheckIsUrlFormat(string strValue)
    {
        return CheckIsFormat(@"^(http://)?([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?$", strValue);
    }
}

public class PerfTestMenuNavigation : MonoBehaviour
{
    public void LoadCollection()
    {
        SceneManager.LoadScene("Collection");
    }

    public void LoadMap()
    {
        SceneManager.LoadScene("Map");
    }
}
