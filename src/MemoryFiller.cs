/*
 * Grows managed memory in one-mebibyte steps every half second while its coroutine runs. Each
 * buffer stays referenced in a list, so none can be collected, and two properties report the
 * filled amount and the process total in megabytes.
 */
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

public class MemoryFiller : MonoBehaviour
{
    private const int KILO_STEP = 1024;
    private const float TIME_STEP_SEC = 0.5f;
    private const string BUTTON_SPACE = "\n\n\n\n";

    private List<byte[]> _fill = new List<byte[]>();

    /// <summary>
    /// Fill memory periodically
    /// </summary>
    private IEnumerator FillMemoryCoroutine()
    {
        while (true)
        {
            AddMoreMemory();
            yield return new WaitForSeconds(TIME_STEP_SEC);
        }
    }

    /// <summary>
    /// Allocate 1 meg of the fill data to the collection
    /// </summary>
    private void AddMoreMemory()
    {
        // 1024 × 1024 = 1,048,576 bytes per step.
        int size = KILO_STEP * KILO_STEP;
        byte[] buff = new byte[size];
        for (int i = 0; i < size; i++)
        {
            // The byte cast wraps, giving the repeating pattern 0..255.
            buff[i] = (byte)(i);
        }
        // Keeping the buffer in the list holds the memory for the component's lifetime.
        _fill.Add(buff);
    }
    
    private int _fillMeg
    {
        get
        {
            // Multiplying and dividing by 1024 leaves the count unchanged, which equals megabytes
            // because each buffer is one mebibyte; five buffers give 5.
            return _fill.Count * KILO_STEP / KILO_STEP;
        }
    }

    private int _totalMeg
    {
        get
        {
            // Shifting by 20 divides by 1,048,576 and truncates; 3,500,000 bytes gives 3.
            return NativeUtils.GetCurrentMemoryBytes() >> 20;
        }
    }

    /// <summary>
    /// Logger named "App.Memory" at debug level.
    /// </summary>
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("App.Memory");
            SetLevel(Zenmetor.Logging.Level.DEBUG);
        }
    }
}
