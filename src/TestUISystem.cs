/*
 * Logs one message at each of the log, warning and error levels on start. Start contains no yield,
 * so its body runs as soon as it is called and it returns null.
 */
using Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestUISystem : MonoBehaviour
{
	
	// Use this for initialization
	IEnumerator Start ()
    {
        _UIDebug();
        return null;
	}

    private void _UIDebug()
    {
        Debug.Log("this is log!");
        Debug.LogWarning("this is warning!");
        Debug.LogError("this is error!");
    }
}
