/*
 * Decides whether the internet is reachable by synchronously requesting a fixed page and searching
 * for a marker in the first 80 characters of its body. Any request failure, or a status outside
 * the 2xx range, yields an empty string, which InternetAvailable reads as no connection.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;

public class NetworkCheck : GenericSingletonClass<NetworkCheck> {

    public string URLToCheck = "https://google.com";

    public bool InternetAvailable()
    {
        string _html = GetHtmlFromUri(URLToCheck);

        // An empty string means the request threw or the status fell outside 200–298.
        if (_html == string.Empty)
        {
            Debug.Log("Connection Not Found");
            return false;
        }
        else if (!_html.Contains("schema.org/WebPage"))
        {
            // The page answered, but the marker was not within the first 80 characters read, so
            // this also counts as offline, though without a log line.
            return false;
        }
        else
        {
            Debug.Log("Connection Found");
            return true;
        }
    }

    public string GetHtmlFromUri(string resource)
    {
        string html = string.Empty;
        // GetResponse blocks the calling thread until the server answers or the request fails.
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
        try
        {
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                    {
                        //We are limiting the array to 80 so we don't have
                        //to parse the entire html document
                        char[] cs = new char[80];
                        // ReadBlock fills up to 80 characters; on a shorter body the unused slots
                        // stay '\0' and are still appended below.
                        reader.ReadBlock(cs, 0, cs.Length);
                        foreach (char ch in cs)
                        {
                            html += ch;
                        }
                        print("content: " + html);
                    }
                }
            }
        }
        catch
        {
            return string.Empty;
        }
        return html;
    }
}
