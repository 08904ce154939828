/*
 * Adds the device model and device name reported by Unity's SystemInfo to each record handed to
 * Fill.
 */
using UnityEngine;
using Zenmetor;

public class FPSMemDataDevice : FPSMemDataAbstract
{
    protected override void Fill(FPSMemRecord record)
    {
        record.Add("deviceModel", SystemInfo.deviceModel);
        record.Add("deviceName", SystemInfo.deviceName);
    }
}
