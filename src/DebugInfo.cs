using UnityEngine;

/// <summary>
/// Shows the build number set in the inspector on the attached label, kept across scene loads.
/// </summary>
public class DebugInfo : MonoBehaviour
{
    public string BuildNumber;

    private UILabel Text;

    // Use this for initialization
    void Start ()
    {
        DontDestroyOnLoad(this);

        Text = gameObject.GetComponent<UILabel>();
        Text.text = string.Format("Build {0}", BuildNumber);
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
