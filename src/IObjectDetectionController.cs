/*
 * Contract that takes a list of types in Init, then receives detector and detected-object pairs.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IObjectDetectionController{
    void Init(List<System.Type> objectsTypes);
    void DetectObject(Object detector ,GameObject detectedObject);
}
