using UnityEngine;

/// <summary>
/// Moves by speed every frame and snaps back to the start position once x reaches -375 or less.
/// </summary>
public class Tamhum_BgScroll : MonoBehaviour {
	
	public Vector3 speed;
	/// <summary>
	/// Local start position, captured in Start and restored on each loop.
	/// </summary>
	private Vector3 postion;
	
	// Use this for initialization
	void Start () {
	
		//初期座標取得
		postion = transform.localPosition;
	
	}
	
	// Update is called once per frame
	void Update () {
		
		//すこしずつ移動
		transform.Translate (speed);
		
		//横に流れきったら
		if (transform.localPosition.x <= -375f) {
			
			//最初の位置に戻す
			transform.localPosition = postion;
			
		}
	
	}
}
