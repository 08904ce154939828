#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Static-batches a room's geometry while keeping some objects out of the batch. Every
    /// GameObject with an ignored component is detached to the scene root and stored with its
    /// parent, then the room is combined and the objects are put back and the store is cleared.
    /// With simple cars only AnimatedGeometry is kept out, so DestructibleCar objects get batched
    /// too. The store is one shared static list, so a Batch call must finish before the next
    /// starts.
    /// </summary>
    public static class RoomBatcher
    {
        static Type[] IgnoredComponentTypes = new Type[]
        {
            typeof(AnimatedGeometry),
            typeof(DestructibleCar)
        };

        static Type[] IgnoredComponentTypesForLowQuality = new Type[]
        {
            typeof(AnimatedGeometry)
        };

        static List<NonBatchableObject> _storedObjects = new List<NonBatchableObject>();

        public static void Batch(Room room)
        {
            // Detaching before Combine keeps these objects out of the room hierarchy while it is
            // batched.
            ExtractNonBatchableObjects(room.gameObject);
            StaticBatchingUtility.Combine(room.gameObject);
            ReturnStoredObjects();
            // Clears the shared list so the next Batch does not reattach this room's objects.
            Cleanup();
        }

        static void ExtractNonBatchableObjects(GameObject gameObject)
        {
            foreach (var type in GetIgnoredComponentTypes())
            {
                ExtractNonBatchableObjects(gameObject, type);
            }
        }

        static void ExtractNonBatchableObjects(GameObject gameObject, Type type)
        {
            // Finds only components on active objects.
            var components = gameObject.GetComponentsInChildren(type);
            foreach (var component in components)
            {
                ExtractNonBatchableObject(component.gameObject);
            }
        }

        static void ExtractNonBatchableObject(GameObject gameObject)
        {
            _storedObjects.Add(new NonBatchableObject { _gameObject = gameObject, _parent = gameObject.transform.parent });
            // Setting the parent to null moves the object to the scene root; Unity keeps its world
            // pose.
            gameObject.transform.parent = null;
        }

        static void ReturnStoredObjects()
        {
            foreach (var storedObject in _storedObjects)
            {
                ReturnStoredObject(storedObject);
            }
        }

        static void ReturnStoredObject(NonBatchableObject storedObject)
        {
            storedObject._gameObject.transform.parent = storedObject._parent;
        }

        static void Cleanup()
        {
            _storedObjects.Clear();
        }

        static IEnumerable<Type> GetIgnoredComponentTypes()
        {
            // useSimpleCars chooses the shorter list, which does not include DestructibleCar.
            return !Env.qualitySettings.Quality.currentQuality.useSimpleCars
                ? IgnoredComponentTypes
                : IgnoredComponentTypesForLowQuality;
        }

        struct NonBatchableObject
        {
            public GameObject _gameObject;
            public Transform  _parent;
        }
    }
}
