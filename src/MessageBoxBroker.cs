/*
 * Shows message boxes one at a time. Callers queue a show action, and Update runs the next one
 * only while no box is marked shown, setting IsShown first. SetMessageBoxClosed must be called
 * when a box closes to release the next. GetInstance finds or creates a single named GameObject
 * that survives scene loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class MessageBoxBroker : MonoBehaviour {

    // ----------------------------------------------------------------------------------------------

    private Queue<System.Action> queue;

    /// <summary>
    /// Only SetMessageBoxClosed takes this lock.
    /// </summary>
    private object lockObject = new object();

    // ----------------------------------------------------------------------------------------------
    
    public static MessageBoxBroker GetInstance()
    {
        // Looked up by object name; a new object is created only if none exists.
        GameObject target = GameObject.Find("_MessageBoxBroker");
        if (target == null)
        {
            target = new GameObject("_MessageBoxBroker");        
            // AddComponent runs OnEnable, which creates the queue before the instance is returned.
            return target.AddComponent<MessageBoxBroker>();
        }
        
        return target.GetComponent<MessageBoxBroker>();
    }

    // ----------------------------------------------------------------------------------------------

    public bool IsShown { get; private set; }

    public void SetMessageBoxClosed()
    {
        lock (lockObject)
        {
            this.IsShown = false;
        }
    }

    public void SetMessageBoxShow(Action onShowAction)
    {
        // Relies on the queue created in OnEnable.
        queue.Enqueue(onShowAction);
    }
    
    // ----------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () { 
        // At most one action runs per frame. With three actions queued, each waits for a
        // SetMessageBoxClosed after the one before.
        if (queue.Count > 0 && !this.IsShown) {
            this.IsShown = true;
            queue.Dequeue().Invoke();
        }
	}

    void OnEnable()
    {
        DontDestroyOnLoad(gameObject);

        // Recreated on every enable, so actions still queued when the object is disabled are
        // dropped.
        queue = new Queue<Action>();
    }

    void OnDisable()
    {
    }
}
