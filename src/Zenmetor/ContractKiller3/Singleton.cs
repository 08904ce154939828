/*
 * Provides one persistent object that runs per-frame callbacks and routes modal dialog calls to a
 * ModalDialogsParent found in the scene. Instance returns the cached component, else one found in
 * the scene, else a new object kept across scene loads, and returns null once an instance has been
 * destroyed. Dialog methods look up the parent lazily, leave a breadcrumb through Env.crittercism
 * when it is set, and do nothing when no parent exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class Singleton : MonoBehaviour
    {
        private const string OBJECT_NAME = "Singleton";

        private static Singleton _instance;
        /// <summary>
        /// Set in OnDestroy and never cleared, so after teardown Instance stops creating new
        /// objects.
        /// </summary>
        private static bool _destroyed;

        private readonly List<Func<bool>> _onUpdateFuncs = new List<Func<bool>>();
        private ModalDialogsParent _dialogs;

        public static Singleton Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                if (_destroyed)
                {
                    return null;
                }

                // An instance found in the scene is cached without DontDestroyOnLoad.
                UnityEngine.Object obj = FindObjectOfType(typeof (Singleton));
                if (obj != null)
                {
                    _instance = obj as Singleton;
                    return _instance;
                }

                // AddComponent runs Awake here, which initialises the sound manager.
                _instance = new GameObject(OBJECT_NAME).AddComponent<Singleton>();
                DontDestroyOnLoad(_instance.gameObject);
                return _instance;
            }
        }

        private void Awake()
        {
            // Runs for every Singleton that wakes, including one placed in a scene.
            SoundManager.SoundManager.Init(new SoundLoader());
        }

        private void OnDestroy()
        {
            _destroyed = true;
        }

        private void Update()
        {
                // Each callback runs once per frame and is dropped when it returns true; one
                // returning true on its third call runs three times.
                _onUpdateFuncs.RemoveAll((f) => f());
        }

        private void OnLevelWasLoaded(int level)
        {
            // After this the destroyed parent compares equal to null, so the next dialog call
            // searches the scene again.
            if (_dialogs != null)
                DestroyImmediate(_dialogs.gameObject);
        }

        /// <summary>
        /// The callback keeps running every frame until it returns true.
        /// </summary>
        public void AddUpdateFunc(Func<bool> func)
        {
            _onUpdateFuncs.Add(func);
        }

        public bool AreAnyDialogs()
        {
            // False when no parent has been found yet.
            return _dialogs != null && _dialogs.AreAny;
        }

        public void AddDialog(ModalDialog dialog)
        {
            ValidateDialogs();

            if (_dialogs != null)
            {
                // Breadcrumb text is "modal_add:" followed by the dialog's content name.
                if(Env.crittercism != null)
                    Env.crittercism.LeaveBreadcrumb(string.Format("modal_add:{0}", dialog.GetContentName()));
                _dialogs.Add(dialog);
            }
        }

        public void ShowDialog(ModalDialog dialog)
        {
            ValidateDialogs();

            if (_dialogs != null)
            {
                if(Env.crittercism != null)
                    Env.crittercism.LeaveBreadcrumb(string.Format("modal_show:{0}", dialog.GetContentName()));
                _dialogs.Show(dialog);
            }
        }


        public void HideDialog(ModalDialog dialog)
        {
            ValidateDialogs();

            if (_dialogs != null)
            {
                if(Env.crittercism != null)
                    Env.crittercism.LeaveBreadcrumb(string.Format("modal_hide:{0}", dialog.GetContentName()));
                _dialogs.Hide(dialog);
            }
        }

        public void RemoveDialog(ModalDialog dialog)
        {
            ValidateDialogs();

            if (_dialogs != null)
            {
                // Removal is logged after the call, while the other dialog methods log before it.
                _dialogs.Remove(dialog);
                if(Env.crittercism != null)
                    Env.crittercism.LeaveBreadcrumb(string.Format("modal_remove:{0}", dialog.GetContentName()));
            }
        }

        private void ValidateDialogs()
        {
            if (_dialogs == null)
            {
                // Searches the scene only while no parent is held; a failed search leaves it null
                // and the caller skips the dialog call.
                _dialogs = Utils.FindObjectOfType<ModalDialogsParent>();
            }
        }
    }
}
