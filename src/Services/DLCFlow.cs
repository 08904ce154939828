/*
 * Runs pack startup as a state machine driven by Update. Entering a state runs its method at once,
 * and that method marks the state complete either directly or through a DLC callback. The next
 * Update then moves one step along the chain: Start, CollectPacks, then the inventory, drone, body
 * skin and config collectors, then localization, Load and finally Idle. Localization-only runs
 * jump from CollectPacks straight to localization. Every collector adds to the shared _packsToLoad
 * set, and reaching Idle fires the caller's callback once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLC;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using AssetBundlePack = DLC.AssetBundlePack;
using PackRef = Zenmetor.ContractKiller3.Model.PackRef;
using LoadingScreen = Zenmetor.ContractKiller3.LoadingScreen;

namespace Services 
{
	public class DLCFlow : Service
	{
		/// <summary>
		/// Both ids name common refs whose value is a comma-separated list of pack ids.
		/// </summary>
		private const string PACKS_COMMON_REF_ID = "packs_to_load";
		private const string PACKS_IN_BINARY_COMMON_REF_ID = "packs_in_binary";
		private enum State
		{
			Error,
			Idle,
			Start,
			CollectPacks,
			CollectPacksForLoading,
			CollectPacksFromInventory,
			CollectPacksFromDroneInventory,
			CollectPacksFromBodySkin,
			CollectPacksLocalization,
			CollectPacksFromConfig,
			Load,
			CheckStatusForUnknown
		}
		
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("DLC.Flow");
			}
		}	

		private State _state;
		/// <summary>
		/// SetState clears this flag, and UpdateState advances only once the flag is true again.
		/// </summary>
		private bool _stateCompleted = false;
		/// <summary>
		/// The set gathers ids from every collector, so a pack named by several sources is loaded
		/// once.
		/// </summary>
		private HashSet<string> _packsToLoad = new HashSet<string>();
		private bool _processLocalizationOnly = false ;
		private DLC.DLC _dlc;
		private Action _onIdleHandler;
				
		public DLCFlow()
		{
			_dlc = new DLC.DLC(); 
			// Any DLC error moves the flow to Error, whatever state it is in.
			_dlc.OnError += OnError;

		}

		public DLC.DLC dlc
		{
			get { return _dlc; }
		}

		public void StartGame(bool processLocalizationOnly, Action onGameStateSequenceCompleted)
		{
			_onIdleHandler = onGameStateSequenceCompleted;
			_processLocalizationOnly = processLocalizationOnly;
			SetState( State.Start);
		}
		
		/// <summary>
		/// A soft restart skips collection and loading: it checks status, then goes to Idle once
		/// the DLC check calls back.
		/// </summary>
		public void StartGameAfterSoftRestart( Action onGameStateSequenceCompleted)
		{
			_onIdleHandler = onGameStateSequenceCompleted;
			SetState(State.CheckStatusForUnknown);
		}

		public static IEnumerable<string> GetMandatoryPacksToLoad()
		{
			var packsString = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.CommonRef>(PACKS_COMMON_REF_ID)?.value;
			// Split does no trimming, so "a,b" gives "a" and "b", but "a, b" gives "a" and " b". A
			// missing ref gives an empty sequence.
			return (packsString != null ? (IEnumerable<string>)packsString.Split(',') : new List<string>());
		}
		
		public static IEnumerable<string> GetAllPacksFromBinary()
		{
			var packsString = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.CommonRef>(PACKS_IN_BINARY_COMMON_REF_ID)?.value;
			return (packsString != null ? (IEnumerable<string>)packsString.Split(',') : new List<string>());
		}
		
		public override void Update()
		{
			base.Update();
			UpdateState();
		}

		private void UpdateState()
		{
			// Load reports progress on every tick, whether or not the state has finished.
			switch (_state )
			{
				case State.Load:
					UpdateLoading();
				break;
			}
			
			// At most one transition happens per Update, so even states that finish at once, like
			// Start, take one tick each.
			if (_stateCompleted == true)
			{
				switch (_state )
				{
				case State.Idle:
					break;
				
				case State.Start:
					SetState(State.CollectPacks);
					break;
				
				case State.CollectPacks:
					// The localization-only branch skips every gameplay collector but still passes
					// through Load.
					if (_processLocalizationOnly)
					{
						SetState(State.CollectPacksLocalization);
					}
					else
					{
						SetState(State.CollectPacksForLoading);
					}
					
				break;
				
				case State.CollectPacksForLoading:
					SetState(State.CollectPacksFromInventory);
				break; 
				
				case State.CollectPacksFromInventory:
					SetState(State.CollectPacksFromDroneInventory);
					break;
				case State.CollectPacksFromDroneInventory:
					SetState(State.CollectPacksFromBodySkin);
					break;
				case State.CollectPacksFromBodySkin:
					SetState(State.CollectPacksFromConfig);
					break;
				
				case State.CollectPacksFromConfig:
					SetState(State.CollectPacksLocalization);
					break;
				
				case State.CollectPacksLocalization:
					SetState(State.Load);
				break; 
				
				case State.Load:
					SetState(State.Idle);
				break; 
				
				case State.CheckStatusForUnknown:
					SetState(State.Idle);
				break; 
				}
			}
		}

		private void SetState(State state)
		{
			_state = state;
			// The entry method runs at once, so a SetState from a callback, such as the retry
			// dialog, starts the new state right away.
			StartState();
		}

		private void StartState()
		{
			LoadingLogger.Info("DLCFlow.StartState" + _state);
			// The flag is reset before the entry method runs, so an entry that completes
			// synchronously leaves it true.
			_stateCompleted = false;
			
			switch (_state)
			{
				case State.Idle:
					OnIdle();
					break;	
				case State.Start:
					Start();
				break;
					
				case State.CollectPacks:
					CollectPacks();
				break;
					
				case State.CollectPacksForLoading:
					CollectPacksForLoading();
				break;
					
				case State.CollectPacksFromInventory:
					CollectPacksFromInventory();
				break;
				
				case State.CollectPacksFromDroneInventory:
					CollectPacksFromDroneInventory();
					break;
				
				case State.CollectPacksFromBodySkin:
					CollectPacksFromBodySkin();
					break;
				
				case State.CollectPacksFromConfig:
					CollectPacksFromConfig();
				break;
				
				case State.CollectPacksLocalization:
					CollectPacksLocalization();
				break;
					
				case State.Load:
					Load();
				break;
					
				case State.CheckStatusForUnknown:
					CheckStatusForUnknown();
				break;
			}
		}
		
		private void CompleteState()
		{
			_stateCompleted = true;
		}
		
		private void Start()
		{
			CompleteState();
		}
		
		
		private void CollectPacks()
		{
			GameMessenger.Get<Zenmetor.ContractKiller3.LoadingProgressMessage>().Send(new ProgressData_Message(5, "Collecting packs"));
			Env.crittercism.LeaveBreadcrumb("collecting_packs");

			DLC.IAssetBundlePacksProvider packProvider = null;
			
			// Online builds use the online provider. Offline builds first hand the DLC the locally
			// read super pack, then use the offline provider.
			if (Env.props.Online)
			{
				packProvider = new ABTestingPacksProvider();
			}
			else
			{
				// The offline build reads its packs' manifest from the streaming assets.
				_dlc.SetSuperPack(new SuperPacksProviderOffline().ReadDownloadedSuperPack());
				packProvider = new ABTestingPacksProviderOffline();
			}
			
			// CompleteState is the Init callback, so this state ends only when the DLC finishes
			// initializing.
			_dlc.Init(packProvider, CompleteState);
		}
		
		
		private void CheckStatusForUnknown()
		{
			_dlc.CheckStatusForUnknown(OnCheckStatusComplete);
		}
		
		
		private void CollectPacksForLoading()
		{
			CompleteState();
		}

		private void CollectPacksFromInventory()
		{
			foreach (string weapon_id in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds())
			{
				string packName = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.PlayerWeaponRef>(weapon_id).pack_id;
				// Weapons with a null or empty pack_id need no pack and are skipped.
				if (packName != null && packName.Length > 0)
				{
					AddPackToLoad(packName);
				}
			}
			CompleteState();
		}

		private void CollectPacksFromBodySkin()
		{
			 var equippedSkinId = Env.play.rules.gameState.Inventory.GetEquippedBodySkin();
			 var playerBodySkinRef = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.PlayerBodySkinRef>(equippedSkinId);
			 // A body skin can add up to two packs: its own and its profile pack.
			 if (!string.IsNullOrEmpty(playerBodySkinRef.pack_id))
				AddPackToLoad(playerBodySkinRef.pack_id);
			 if (!string.IsNullOrEmpty(playerBodySkinRef.profile_pack_id))
				AddPackToLoad(playerBodySkinRef.profile_pack_id);;
			CompleteState();
		}
		
		private void CollectPacksFromDroneInventory()
		{
			foreach (var supportDroneWeaponData in Env.play.rules.GetEquippedSupportDroneWeaponsData())
			{
				var packName = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.SupportDroneWeaponRef>(supportDroneWeaponData.Id).pack_id;
				
				if (!string.IsNullOrEmpty(packName))
				{
					AddPackToLoad(packName);
				}
			}
			CompleteState();
		}
		
		private void CollectPacksFromConfig()
		{
			var mandatoryPacks = GetMandatoryPacksToLoad();
			foreach (string packName in mandatoryPacks)
			{
				AddPackToLoad(packName);
			} 

			CompleteState();
		}
		
		private PackRef GetLocalePack(List<PackRef> localizationPacks, string locale)
		{
			// The match uses the converted locale, and Find returns the first localization pack
			// containing it, or null.
			var convertedLocale = Env.props.GetConvertedLocale(locale);
			if (convertedLocale != locale) {}

			return localizationPacks.Find(pack => pack.ContainsLocale(convertedLocale));
		}

		private void CollectPacksLocalization()
		{
			var localizationPacks = Env.play.reference.GetAll<PackRef>().FindAll(pack => pack.IsLocalization()); 
			
			var locale = Strings.Locale;
			
			// trying to get language for selected locale either unity locale
			var localePack = GetLocalePack(localizationPacks, locale) ??
			                 GetLocalePack(localizationPacks, "en");
			// If neither the current locale nor "en" matches, localePack is null here.
			AddPackToLoad(localePack.id);
			
			CompleteState();
		}
		
		private void Load()
		{
			var packsInBinary = GetAllPacksFromBinary();
			Action act = null;
			// Every Load call gets this same callback. Each call rechecks all queued packs and
			// completes only when all are UpToDate. With three packs, the first two callbacks see
			// a pack still pending and do nothing, and the last one completes.
			act = () => 
			{
				if (_packsToLoad.All(p => (Env.dlc.dlc.GetPackStatus(p) == AssetBundlePack.Status.UpToDate)))
				{
					// Clearing the set also stops UpdateLoading from sending further progress.
					_packsToLoad.Clear();
					OnLoadFromCacheComplete();
				}			
			};
			for (int i = 0; i < _packsToLoad.Count; i++)
			{
				string packId = _packsToLoad.ElementAt(i);
				// The last argument tells the DLC whether this pack is one of those listed as
				// shipped in the binary.
				_dlc.Load(packId, act, false, false, packsInBinary.Contains(packId));
			}
		}
		
	 
		private void UpdateLoading()
		{
			if (_packsToLoad != null && _packsToLoad.Count > 0)
			{
				// The progress message carries a snapshot copy of the pending ids each tick.
				GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Pack(6, _packsToLoad.ToList()));
			}
		}

		private void AddPackToLoad(string packId)
		{
			if (!_packsToLoad.Contains(packId))
			{
				_packsToLoad.Add(packId);
			}
		}

		
		private void OnError(Zenmetor.AssetBundles.IndexInfo.Error error)
		{
			// Only a failure during Load shows the retry dialog. Error itself has no transition in
			// UpdateState, so the flow stops there until something calls SetState.
			switch (_state)
			{
				case State.Load:
					OnLoadingError(error);
				break;
			}
			
			SetState(State.Error);
		}
		
		private void OnLoadingError(Zenmetor.AssetBundles.IndexInfo.Error error)
		{
			LoadingScreen.HideImmediately();
			StandardDialog.CreateWithButton(
				"DLC status",
				error != Zenmetor.AssetBundles.IndexInfo.Error.DiskOutOfFreeSpace ? "Error during bundles loading" : "YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN.", 
				() =>
				{
					// Retry restarts the whole sequence from Start, re-running Init and every
					// collector.
					SetState(State.Start);
					LoadingScreen.ShowBootLoading();
					
				},
	            "RETRY");
		}

		private void OnCheckStatusComplete()
		{
			CompleteState();
		}

		private void OnLoadFromCacheComplete()
		{
			CompleteState();
		}
		
		private void OnLoadComplete()
		{
			CompleteState();
		}

		private void OnIdle()
		{
			// The handler is cleared after its call, so a later arrival at Idle does not repeat
			// it.
			if (_onIdleHandler != null)
			{
				_onIdleHandler();
				_onIdleHandler = null;	
			}
		}
	}
}
