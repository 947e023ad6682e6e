using UnityEngine;

public class EventBannerViewer : MonoBehaviour
{
    public Texture Image;

	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Looked up on every access; nothing is cached.
    /// </summary>
    private WebImageDownLoader downloader
    {
        get { return GetComponent<WebImageDownLoader>(); }
    }
	
	// Update is called once per frame
	void Update ()
    {
	}
}
