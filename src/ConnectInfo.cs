/*
 * Downloads a JSON list of connection entries and sets the game and resource server URLs from it.
 * The first entry is the default, and any entry whose version equals the requested one replaces
 * it. Then the completion callback runs, or the error callback if the download failed. Arguments
 * travel to the coroutine packed in an object array in the order url, completion, error, version.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public sealed class ConnectInfo : MonoBehaviour
{
    /// <summary>
    /// Written only by the download coroutine; they keep their previous values until a download
    /// succeeds.
    /// </summary>
    public string GameServerUrl { get; private set; }
    public string ResourceServerUrl { get; private set; }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    
    }

    public void DownloadConnectInfo(string url, System.Action onDownloadComplated, System.Action onDownloadErrored, string version)
    {
        // Starting a coroutine by name passes a single argument, hence the packed array; the
        // string must match the method name.
        this.StartCoroutine("beginDownloadingConnectInfo", new object[] { url, onDownloadComplated, onDownloadErrored, version });
    }

    private IEnumerator beginDownloadingConnectInfo(object[] args)
    {
        WWW downloader = new WWW(args[0].ToString());

        yield return downloader;

        // A null error marks a successful download.
        if (downloader.isDone && downloader.error == null)
        {
            string version = args[3].ToString();
            JSONNode json = JSONNode.Parse(downloader.text);
            JSONArray info = json["connectinfo"].AsArray;
            // Entry 0 sets the defaults before the loop, so a version with no match still gets
            // URLs.
            GameServerUrl = (string)json["connectinfo"][0]["game"];
            ResourceServerUrl = (string)json["connectinfo"][0]["resource"];
            foreach(JSONNode node in info)
            {
                // Exact string match; if several entries match, the last one wins. Requesting y
                // from entries x and y selects the second.
                if (node["version"].Value == version)
                {
                    GameServerUrl = (string)node["game"];
                    ResourceServerUrl = (string)node["resource"];
                }
            }
            (args[1] as System.Action).Invoke();
        }
        else
        {
            (args[2] as System.Action).Invoke();
        }

        yield return null;
    }
}
