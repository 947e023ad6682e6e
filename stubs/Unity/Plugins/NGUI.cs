// Stand-in for the NGUI widgets that the game's scripts use: each keeps what it is given so that
// it can be read back; UIGrid lays out its active children in cells when asked.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int depth;
    public int width = 100;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UIScrollBar : MonoBehaviour
{
    public float value;
}

public class UIToggle : MonoBehaviour
{
    public bool value;
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f, cellHeight = 200f;
    public int maxPerLine;
    public bool repositionNow;

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    // Places the active children left to right, a new row every maxPerLine (0: one row).
    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            int col = maxPerLine > 0 ? i % maxPerLine : i, row = maxPerLine > 0 ? i / maxPerLine : 0;
            child.localPosition = new Vector3(cellWidth * col, cellHeight * -row, child.localPosition.z);
            i++;
        }
    }
}
