using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for objects that are not components. The coroutines run on a hidden GameObject
/// that is created on the first start, and again if it has been destroyed since.
/// </summary>
public class CoroutineStarter
{
    private CoroutineHost _host;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (_host == null)
        {
            GameObject hostObject = new GameObject("CoroutineStarter");
            Object.DontDestroyOnLoad(hostObject);
            _host = hostObject.AddComponent<CoroutineHost>();
        }
        return _host.StartCoroutine(routine);
    }

    /// <summary>
    /// Stops a routine started here; the same IEnumerator instance must be passed.
    /// </summary>
    public void StopCoroutine(IEnumerator routine)
    {
        if (_host != null)
        {
            _host.StopCoroutine(routine);
        }
    }

    private class CoroutineHost : MonoBehaviour
    {
    }
}
