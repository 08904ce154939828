using System.Collections;
using UnityEngine;

/// <summary>
/// Something that runs coroutines, such as a unit's own MonoBehaviour: states start their routines
/// on it and stop them all when they are left.
/// </summary>
public interface ICoroutineRunner
{
    Coroutine StartCoroutine(IEnumerator routine);

    void StopAllCoroutines();
}
