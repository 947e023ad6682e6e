/*
 * Debug harness: releasing keys 1 to 4 opens each kind of Main_Control dialog, and the callbacks
 * log which button was chosen. The object persists across scene loads.
 */
using UnityEngine;
using System;

public class TestScriptBehaviour : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // GetKeyUp is true only in the frame a key is released, so each release opens one dialog.
        invokeKeyUpAction("1", () =>
        {
            Main_Control.GetInstance().MsgBox("Msgbox", "ok", 0, string.Empty);
        });
        invokeKeyUpAction("2", () =>
        {
            Main_Control.GetInstance().Alert("Alert", "ok", 0, string.Empty);
        });
        invokeKeyUpAction("3", () =>
        {
            // The callback names must match the public methods below, since they are passed as
            // strings with this gameObject.
            Main_Control.GetInstance().Confirm("Confirm", "ok", this.gameObject, "Callback_ConfirmOk", "Callback_ConfirmCancel", 0.0f, null);
        });
        invokeKeyUpAction("4", () =>
        {
            // The two-button dialog names a callback for each button plus one for cancel.
            Main_Control.GetInstance().ConfirmTypeTwoBtn("ConfirmTypeTwoBtn", "Btn1", "Btn2", this.gameObject, "Callback_Confirm1", "Callback_Confirm2", "Callback_ConfirmCancel", 0.0f);
        });
    }

    void OnEnable()
    {
        // Keeps the harness alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
        Debug.Log("TestScriptBehaviour Inited.");
    }

    void OnDisable()
    {

    }

    private void invokeKeyUpAction(string key, Action action)
    {
        if (Input.GetKeyUp(key))
            action.Invoke();
    }

    // Event Callback
    
    public void Callback_ConfirmOk()
    {
        Debug.Log("Callback_ConfirmOk");
    }

    public void Callback_ConfirmCancel()
    {
        Debug.Log("Callback_ConfirmCancel");
    }

    public void Callback_Confirm1()
    {
        Debug.Log("Callback_Confirm1");
    }

    public void Callback_Confirm2()
    {
        Debug.Log("Callback_Confirm2");
    }
}
