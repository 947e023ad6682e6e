/*
 * Loads asset bundles on demand and caches each bundle and the assets taken from it in the Memory
 * singleton. The effects path starts at SetAssetBundleFx and continues into
 * SetAssetBundleVoiceHarvest, which loads one voice bundle per callback and calls itself again
 * until all are loaded, then closes the loading screen. The friend path loads one illustration
 * bundle and then opens the friend panel. Each loader passes a private callback to
 * AssetBundleLoader.GetSingleAssetBundle. DestroyAssetBundle unloads the effects and illustration
 * bundles.
 */
using UnityEngine;

public class assetbundleControl : MonoBehaviour {

	public void SetAssetBundleFx(){

				GameObject.Find ("mainControl").GetComponent<Main_Control> ().ShowLoading ();
		// A non-null cached bundle means the effects bundle was already loaded. The voice chain
		// still runs, and it closes the loading screen opened above.
		if(Memory.Instance.get_AssetBundle_MandrakeFX == null){
			
				GetComponent<AssetBundleLoader> ().GetSingleAssetBundle ("mand_fx.unity3d", GetAssetBundleFx);

		}else{
				SetAssetBundleVoiceHarvest();
		}
	}

	private void GetAssetBundleFx(UnityEngine.AssetBundle tmp_AssetBundle)
	{
				// The number of textures in the sprite collection sets how many entries follow.
				// For example, 3 textures load "atlas0" to "atlas2" and "atlas0 material" to
				// "atlas2 material", so the list index matches the texture index.
				Memory.Instance.Asset_mand_fx_asset_col = tmp_AssetBundle.Load ("atlas_mand_fx", typeof(tk2dSpriteCollectionData));
				tk2dSpriteCollectionData tmp_col = Memory.Instance.Asset_mand_fx_asset_col as tk2dSpriteCollectionData;
				Memory.Instance.Asset_mand_fx_asset_atlas = new System.Collections.Generic.List<object> ();
				Memory.Instance.Asset_mand_fx_asset_mat = new System.Collections.Generic.List<object> ();
				for (int i = 0; i < tmp_col.textures.Length; i++) {
						Memory.Instance.Asset_mand_fx_asset_atlas.Add (tmp_AssetBundle.Load (string.Format ("atlas{0}", i)));
						Memory.Instance.Asset_mand_fx_asset_mat.Add (tmp_AssetBundle.Load (string.Format ("atlas{0} material", i)));
				}
				// The bundle is stored only after its contents are loaded, so the null check in
				// SetAssetBundleFx stays true until then.
				Memory.Instance.get_AssetBundle_MandrakeFX = tmp_AssetBundle;
				SetAssetBundleVoiceHarvest ();
	}

	public void SetAssetBundleVoiceHarvest(){
				
				// The count of loaded voice bundles doubles as the index of the next name. For
				// example, with 2 of 5 loaded, this loads VoiceHarvestAssets[2] + ".unity3d". The
				// two lists must stay in step.
				if (Memory.Instance.get_AssetBundle_VoiceHarvest.Count < Memory.Instance.VoiceHarvestAssets.Count) {
						GameObject.Find ("mainControl").GetComponent<Main_Control> ().ShowLoading ();
						GetComponent<AssetBundleLoader> ().GetSingleAssetBundle (string.Format ("{0}.unity3d", Memory.Instance.VoiceHarvestAssets [Memory.Instance.get_AssetBundle_VoiceHarvest.Count]), GetAssetBundleVoiceHarvest);

				} else {
						GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseLoading ();
				}
	}

	private void GetAssetBundleVoiceHarvest(AssetBundle tmp_AssetBundle){


					// The same index is read here before the Add below, so it names the bundle
					// that was just delivered. The loop reads keys 0 to Count-1, so the result
					// must use contiguous int keys from 0.
					System.Collections.Generic.Dictionary<int,System.Collections.Generic.Dictionary<string,
						string>> tmp_dic = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData ("db_mand_list_normal", "voice_asset", Memory.Instance.VoiceHarvestAssets [Memory.Instance.get_AssetBundle_VoiceHarvest.Count]);
						for (int i = 0; i < tmp_dic.Count; i++) {
								// A voice name already present, from an earlier bundle or from the
								// other table, keeps its first clip and is not loaded again.
								if (!Memory.Instance.VoiceHarvest.ContainsKey (tmp_dic [i] ["voice"])) {
										Memory.Instance.VoiceHarvest.Add (tmp_dic [i] ["voice"], tmp_AssetBundle.Load (tmp_dic [i] ["voice"]) as AudioClip);
								}
						}
						
						System.Collections.Generic.Dictionary<int,System.Collections.Generic.Dictionary<string,
						string>> tmp_dic2 = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData ("db_mand_list_rare", "voice_asset", Memory.Instance.VoiceHarvestAssets [Memory.Instance.get_AssetBundle_VoiceHarvest.Count]);
						for (int i = 0; i < tmp_dic2.Count; i++) {
								if (!Memory.Instance.VoiceHarvest.ContainsKey (tmp_dic2 [i] ["voice"])) {
										Memory.Instance.VoiceHarvest.Add (tmp_dic2 [i] ["voice"], tmp_AssetBundle.Load (tmp_dic2 [i] ["voice"]) as AudioClip);
								}
						}
						// Adding the bundle advances the index, and the next call then loads the
						// following name or ends the chain.
						Memory.Instance.get_AssetBundle_VoiceHarvest.Add (tmp_AssetBundle);
						SetAssetBundleVoiceHarvest ();
	}


	public void SetAssetBundleFriendIllust(){

		// The bundle is loaded only the first time. Later calls open the panel straight away,
		// without the loading screen.
		if(Memory.Instance.get_AssetBundle_IllustFriend == null){
						GameObject.Find ("mainControl").GetComponent<Main_Control> ().ShowLoading ();
						GetComponent<AssetBundleLoader> ().GetSingleAssetBundle ("illust_friend.unity3d", GetAssetBundleFriendIllust);
		}else{
						GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_Friend_Panel ();	

		}
	}

	private void GetAssetBundleFriendIllust(UnityEngine.AssetBundle tmp_AssetBundle)
	{
				
				Memory.Instance.Asset_illust_friend_asset_col = tmp_AssetBundle.Load ("atlas_illust_friend", typeof(tk2dSpriteCollectionData));
				tk2dSpriteCollectionData tmp_col = Memory.Instance.Asset_illust_friend_asset_col as tk2dSpriteCollectionData;
				Memory.Instance.Asset_illust_friend_asset_atlas = new System.Collections.Generic.List<object> ();
				Memory.Instance.Asset_illust_friend_asset_mat = new System.Collections.Generic.List<object> ();
				for (int i = 0; i < tmp_col.textures.Length; i++) {
						Memory.Instance.Asset_illust_friend_asset_atlas.Add (tmp_AssetBundle.Load (string.Format ("atlas{0}", i)));
						Memory.Instance.Asset_illust_friend_asset_mat.Add (tmp_AssetBundle.Load (string.Format ("atlas{0} material", i)));
			}
			

		
		Memory.Instance.get_AssetBundle_IllustFriend = tmp_AssetBundle;
		
		// The loading screen is closed before the panel opens, and only on this first-load path.
		GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseLoading ();
		GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_Friend_Panel ();	
	}



	/// <summary>
	/// Unload(true) also destroys the objects already loaded from these bundles, so the cached
	/// atlases, materials and collections become unusable.
	/// </summary>
	public void DestroyAssetBundle(){
		if(Memory.Instance.get_AssetBundle_MandrakeFX!=null){
				Memory.Instance.get_AssetBundle_MandrakeFX.Unload(true);
		}
		if(Memory.Instance.get_AssetBundle_IllustFriend!=null){
				Memory.Instance.get_AssetBundle_IllustFriend.Unload(true);
		}

	}



}
