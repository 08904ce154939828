/*
 * Base for effects that report completion: Finish raises OnFinish when someone listens, leaving
 * cleanup to the listener, and otherwise destroys only this component, not its GameObject.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class VisualEffect : MonoBehaviour
	{
        #region Events
        public event Action OnFinish;
		#endregion Events
		
		#region Unity lifecycle
		protected virtual void Awake()
		{
		}
		
		protected virtual void Start()
		{
		}
		#endregion Unity lifecycle
		
		#region Methods
		protected virtual void Finish()
		{
            if (OnFinish != null)
            {
                OnFinish();
            }
            else
            {
                Destroy(this);
            }
		}
        #endregion Methods
	}
}
