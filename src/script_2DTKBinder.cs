/*
 * Sets the render queue of each direct child's shared material to m_RenderQue, once on Awake and
 * then every frame while in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class script_2DTKBinder : MonoBehaviour {

	public int m_RenderQue = 0;

	public script_2DTKBinder ()
	{
	}

	void Awake ()
	{
		for (int i = 0; i < this.transform.GetChildCount(); i++)
		{
			Transform child = this.transform.GetChild(i);
			if (child.renderer != null)
			{
				// Changing sharedMaterial alters the material itself, so every renderer sharing it
				// gets this queue too.
				child.renderer.sharedMaterial.renderQueue = m_RenderQue;
			}
		}
	}
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Application.isPlaying == false)
		{
			for (int i = 0; i < this.transform.GetChildCount(); i++)
			{
				Transform child = this.transform.GetChild(i);
				if (child.renderer != null)
				{
					child.renderer.sharedMaterial.renderQueue = m_RenderQue;
				}
			}

			Debug.Log("Exe");
		}
	
	}
}
