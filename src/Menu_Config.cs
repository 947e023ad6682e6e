/*
 * Shows and changes the sound, voice and push settings. ShowConfig sets the bar from the saved
 * volume, draws each on/off sprite and opens the window. Each toggle flips its saved flag, updates
 * the matching volume in Memory, plays a click and redraws. All BGM changes go through SetBGM,
 * which keeps SET_BGM, SET_BGM_VOLUME, Memory.VolumeBGM, the bar and the playing channel in step.
 */
using UnityEngine;

/// <summary>
/// Sound, voice and push settings. BGM is on while its volume (SET_BGM_VOLUME) is above 0, so the
/// volume read at start also keeps it off; SET_SE and SET_VOICE give the effect and voice volumes.
/// </summary>
public class Menu_Config : MonoBehaviour {
	public tk2dBaseSprite Object_BGM;
	public tk2dBaseSprite Object_SE;
	public tk2dBaseSprite Object_Voice;
	public tk2dBaseSprite Object_Push;
	public UIScrollBar Object_BGM_Volume;

	public void ShowConfig() {
		// 0.5 is used when no volume has been saved yet.
		Object_BGM_Volume.value = (float)Storage.Load("SET_BGM_VOLUME", 0.5f);
		ShowState();
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	/// <summary>
	/// SE and push are read with Load.LoadBool, while voice is read from Storage with a default of
	/// true, so voice shows as on until it is first saved.
	/// </summary>
	void ShowState() {
		Object_BGM.SetSprite(Load.LoadBool("SET_BGM") ? "UI_Btn_on" : "UI_Btn_off");
		Object_SE.SetSprite(Load.LoadBool("SET_SE") ? "UI_Btn_on" : "UI_Btn_off");
		Object_Voice.SetSprite((bool)Storage.Load("SET_VOICE", true) ? "UI_Btn_on" : "UI_Btn_off");
		Object_Push.SetSprite(Load.LoadBool("SET_PUSH") ? "UI_Btn_on" : "UI_Btn_off");
	}

	void ToggleBGM() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		// Turning BGM back on always restores 0.5, not the last value on the bar. For example, 0.8
		// → off gives 0, and on again gives 0.5.
		SetBGM(Load.LoadBool("SET_BGM") ? 0f : 0.5f);
	}

	// The volume bar moved.
	void ChangeBGMVolume() {
		// Dragging the bar to 0 also saves SET_BGM as off, because SetBGM derives the flag from
		// volume > 0.
		SetBGM(Object_BGM_Volume.value);
	}

	void SetBGM(float volume) {
		Save.SaveBool("SET_BGM", volume > 0f);
		Storage.Save("SET_BGM_VOLUME", volume);
		Memory.Instance.VolumeBGM = volume;
		Object_BGM_Volume.value = volume;
		GameObject.Find("soundControl").GetComponent<System_Sound>().SetVolume(Memory.Instance.MainBGM_Chanel, volume, 0f);
		ShowState();
	}

	void ToggleSE() {
		bool on = !Load.LoadBool("SET_SE");
		Save.SaveBool("SET_SE", on);
		// SE volume is only ever 1 or 0 here.
		Memory.Instance.VolumeSE = on ? 1f : 0f;
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		ShowState();
	}

	void ToggleVoice() {
		bool on = !(bool)Storage.Load("SET_VOICE", true);
		Storage.Save("SET_VOICE", on);
		Memory.Instance.VolumeVOICE = on ? 1f : 0f;
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		ShowState();
	}

	/// <summary>
	/// Only the saved flag changes; no volume is involved.
	/// </summary>
	void TogglePush() {
		Save.SaveBool("SET_PUSH", !Load.LoadBool("SET_PUSH"));
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		ShowState();
	}

	void CloseWin() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void ResetBackbutton() {
		Memory.Instance.BackButton = false;
	}
}
