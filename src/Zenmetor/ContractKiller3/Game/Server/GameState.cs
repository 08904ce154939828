/*
 * Shared helpers for server-side game state: a serializable upgrade record, packing two 16-bit
 * values into one int, debug-only contract checks, a plain listener list and a client/server state
 * comparison. The comparison normalizes both GameState objects in place, encodes each as indented
 * JSON and compares the text. On a mismatch it writes both texts to the temporary cache folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zenmetor.ContractKiller3;


namespace Zenmetor.ContractKiller3.Game.Server
{
	#region Game server state

	/// <summary>
	/// Weapon upgrade data.
	/// </summary>
	[Serializable]
	public class WeaponUpgradeData
	{
		/// <summary>
		/// Identifier of the upgrade.
		/// </summary>
		public string Id;
		
		/// <summary>
		/// Creates weapon upgrade data instance.
		/// </summary>
		/// <returns>The created instance.</returns>
		/// <param name="id">Upgrade identifier.</param>
		public static WeaponUpgradeData Create (string id)
		{
			WeaponUpgradeData weaponUpgrade = new WeaponUpgradeData ();
			weaponUpgrade.Id = id;
			
			return weaponUpgrade;
		}
	}

	#endregion //Game server state

    public static class BitwiseUtils
    {
        public static int PackTwoShorts(short first, short second)
        {
            // The cast to ushort stops a negative first value from sign-extending over the high
            // half. Example: first -1, second 2 gives 0x20000 | 0xFFFF = 0x2FFFF. GetFirstShort
            // then returns -1 and GetSecondShort returns 2. A negative second also survives,
            // because the right shift is arithmetic.
            return (second << 16) | (ushort)first;
        }

        public static short GetFirstShort(int x)
        {
            return (short) (x & 0xffff);
        }

        public static short GetSecondShort(int x)
        {
            return (short) (x >> 16);
        }
    }

	public static class Contract
	{
		/// <summary>
		/// With Conditional, the compiler drops every call unless CHEATS is defined where the call
		/// is made, and the arguments are not evaluated either.
		/// </summary>
		[System.Diagnostics.Conditional("CHEATS")]
		public static void NotNull(object arg, string msg)
		{
			if(arg==null)
			{
			}
		}

		[System.Diagnostics.Conditional("CHEATS")]
		public static void IsTrue(bool value, string msg)
		{
			if(!value)
			{
			}
		}
		
		[System.Diagnostics.Conditional("CHEATS")]
		public static void IsFalse(bool value, string msg)
		{
			if(value)
			{
			}
		}

		[System.Diagnostics.Conditional("CHEATS")]
		public static void IsEqual<T>(T expected, T current)
		{
			if(!EqualityComparer<T>.Default.Equals(expected, current))
			{
			}
		}
		
		[System.Diagnostics.Conditional("CHEATS")]
		static void Throw(string msg)
		{
			throw new InvalidOperationException(string.Format("Contract violation: {0}", msg));
		}
	}

    public class EventDispatcher<T>
    {
        public delegate void Listener(T arg);
        /// <summary>
        /// Adding the same delegate twice registers it twice. Remove drops only its first
        /// occurrence, and a missing delegate is ignored.
        /// </summary>
        private readonly List<Listener> _listeners = new List<Listener>();

        public EventDispatcher()
        {
        }

        public void AddListener(Listener listener)
        {
            if (listener == null)
            {
                throw new InvalidOperationException("Can't add null listener");
            }
            _listeners.Add(listener);
        }

        public void RemoveListener(Listener listener)
        {
            _listeners.Remove(listener);
        }

        public void Clear()
        {
            _listeners.Clear();
        }

        public void Dispatch(T arg)
        {
            // Listeners run in the order they were added. A listener must not add or remove
            // listeners during dispatch, because changing the list ends the foreach with
            // InvalidOperationException.
            foreach (var listener in _listeners)
            {
                listener(arg);
            }
        }
    }

    public class StringSet : HashSet<string>
    {
    }

    public static class StateComparator
    {
        private const string CLIENT_STATE_FILENAME = "unsynced_CLIENT_State.txt";
        private const string SERVER_STATE_FILENAME = "unsynced_SERVER_State.txt";
        public static bool CompareStates(GameState clientState, GameState serverState)
        {
                // The client state is changed by this call: its inventory is sorted and three
                // fields are overwritten from the server state.
                PrepareStateS(clientState, serverState);
                var clientStateStringed = Zenmetor.JSON.JSONCodec.Encode(clientState, true);
                var serverStateStringed = Zenmetor.JSON.JSONCodec.Encode(serverState, true);
                var areStatesEqual = clientStateStringed == serverStateStringed;

                if (!areStatesEqual)
                {
                    SaveStates(clientStateStringed, serverStateStringed);

                }

            return areStatesEqual;
        }

        static void PrepareStateS(GameState clientState, GameState serverState)
        {
            PrepareState(clientState);
            PrepareState(serverState);
            // Copying these server values onto the client stops them from counting as differences;
            // inventory sorting does the same for item order.
            clientState.PlayerData.LastLeaderboardSync = serverState.PlayerData.LastLeaderboardSync;
            clientState.LastPlayedMissionID = serverState.LastPlayedMissionID;
            clientState.ActiveMissionID = serverState.ActiveMissionID;
        }

        static void PrepareState(GameState state)
        {  
            state.Inventory.SortById();
        }

        static void SaveStates(string clientStateStringed, string serverStateStringed)
        {
			// CreateText replaces any earlier file, so only the last mismatching pair is kept.
			using (var stateWriter = File.CreateText (UnityEngine.Application.temporaryCachePath +"/"+ CLIENT_STATE_FILENAME))
				stateWriter.WriteLine (clientStateStringed);
			using (var stateWriter = File.CreateText (UnityEngine.Application.temporaryCachePath +"/"+ SERVER_STATE_FILENAME))
				stateWriter.WriteLine (serverStateStringed);
        }
    }
}
