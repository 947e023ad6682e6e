// Stand-in for the SysFont plug-in's text component (text drawn with the device's fonts): keeps
// its text and colour.
using UnityEngine;

public class SysFontText : MonoBehaviour
{
    public string Text = "";
    public Color FontColor = Color.white;
}
