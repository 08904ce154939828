/*
 * Shows the player's PvP matchmaking panel: nickname, victory points, the price of a search in one
 * currency, a drop-table button and the DLC download state for PvP packs. Init fills the view and
 * unlocks searching. OnFindMatch checks energy, may first show PVPIsHardDialog, then locks the
 * panel, shows a modal wait and flushes the network queue. OnMaintenanceUpdated then either
 * reports a throttle or asks the play layer to find an opponent through FindOpponent, which uses a
 * local walled-garden bot or the server. Every result ends in OnOpponentFound or a failure
 * callback, each of which clears _lockFind and hides the wait dialog.
 */
using System;
using System.Linq;

using UnityEngine;

using Analytics;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class PVPPanel : MonoBehaviour
	{
		public LabelLocalization Name;
		public LabelLocalization PlayerVictoryPointsValue;
		public GameObject SCIcon;
		public GameObject HCIcon;
		public GameObject TCIcon;
		public GameObject FCIcon;
		public LabelLocalization Price;

		public GameObject WithPrice;
		public GameObject WithoutPrice;

		public GameObject ViewDropButton;

		public GameObject AlreadyDownloaded;
		public DLCDownloadManager DownloadManager;

		private CountableItemType _currency;
		private int _price;

		/// <summary>
		/// Starts true so OnFindMatch does nothing until Init has run; set again when a search
		/// starts and cleared on the throttle, failure and response paths.
		/// </summary>
		private bool _lockFind = true;

		public void Init()
		{
			Name.nonLocalizedText = Utils.GetLimitedName( Env.play.rules.gameState.nickname );
			PlayerVictoryPointsValue.nonLocalizedText = Env.play.rules.gameState.pvpWinPoints.ToString();

			_currency = Env.play.rules.GetPvpFindCurrency();
			_price = Env.play.rules.GetPvpFindPrice();
			// A price of zero shows the free layout; any other value shows the priced layout with
			// a currency icon.
			if( _price == 0 )
			{
				InitWithoutPrice();
			}
			else
			{
				InitWithPrice();
			}

			// Materialised into a list so Count can be read; the button appears only when the duel
			// drop set is non-empty.
			var dropForContracts = Env.play.GetPossibleDropForDuel().ToList();
			ViewDropButton.SetActive(dropForContracts.Count > 0);

			var packs = Env.play.GetRequiredDLCPacksForPVP();
			var bot = Env.play.rules.GetCurrentWalledGardenBot(); // walledgarde
			// With a walled-garden bot present no download is offered, so AlreadyDownloaded is
			// shown instead.
			bool needDownPacks = bot == null && Env.play.IsDLCNeedDownloadPacks(packs);

			if(needDownPacks)
			{
				// OnEndLoadDLC is the completion callback, so the state is checked again after a
				// download.
				DownloadManager.Init( OnEndLoadDLC, true, packs.ToArray() );
			}

			DownloadManager.gameObject.SetActive( needDownPacks );
			AlreadyDownloaded.SetActive(needDownPacks == false);

			_lockFind = false;
		}

		/// <summary>
		/// Re-checks the packs without the bot test; if some are still missing it re-inits the
		/// manager with itself as callback, repeating until nothing is left.
		/// </summary>
		public void OnEndLoadDLC()
		{
			var packs = Env.play.GetRequiredDLCPacksForPVP();
			bool needDownPacks = Env.play.IsDLCNeedDownloadPacks(packs);
			if(needDownPacks)
			{
				DownloadManager.Init( OnEndLoadDLC, true, packs.ToArray() );
			}
			DownloadManager.gameObject.SetActive( needDownPacks );
			AlreadyDownloaded.SetActive(needDownPacks == false);
		}

		public void OnViewDropTable()
		{
			PVPDropTableDialog.Create();
		}

		public void OnChangeNickName()
		{
			ChangeNicknameDialog.Create( () => {
				Name.nonLocalizedText = Utils.GetLimitedName( Env.play.rules.gameState.nickname );
			} );
		}

		public void OnFindMatch()
		{
			if ( _lockFind )
			{
				return;
			}

			Env.gameAnalytics.PROG__MATCH_MAKING(false);

			// GUARD: Check enough energy.
			if (!Env.play.rules.CanConsumeEnergy(1))
			{
				Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Calculator.FindOpponentFailReason.NO_ENERGY);
				EnergyDialog.Create();
				return;
			}

			bool shortIsHard = Env.play.IsShortRangePVPHardForYou();
			bool longIsHard = Env.play.IsLongRangePVPHardForYou();

			// Locking and the wait dialog are deferred into the action, so leaving PVPIsHardDialog
			// by a non-attack button leaves the panel unlocked.
			Action action = () => 
			{
				_lockFind = true;
				DialogWait.ShowModal( );
				// Pending operations are sent before matchmaking; OnMaintenanceUpdated continues
				// once the flush completes.
				Env.netflow.FlushOperationsQueue( OnMaintenanceUpdated );
			};

			if( shortIsHard || longIsHard )
			{
				PVPIsHardDialog.Create(shortIsHard, longIsHard, action);
			}
			else
			{
				LangUtils.InvokeEvent( action );
			}
		}

		private void OnMaintenanceUpdated()
		{
			// The throttle only applies outside the tutorial; the search is abandoned and the
			// panel unlocked.
			if( TutorialProps.InProgress == false && Env.pvpLockedByThrottle )
			{
				_lockFind = false;
				DialogWait.HideModal();
				StandardDialog.CreateOK(
					Strings.GetString( "LID_PVP_THROTTLE_TITLE" ),
					Strings.GetString( "LID_PVP_THROTTLE_MESSAGE" ),
					null );
				
				return;
			}

			// FindOpponent is the callback that proceeds with the chosen currency and price; the
			// lambda is the failure path, logged as not enough money.
			Env.play.TryToFindOpponent( FindOpponent, 
			() => {
				DialogWait.HideModal();
				Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Calculator.FindOpponentFailReason.NOT_ENOUGH_MONEY);
				_lockFind = false;
			} );
		}

		private void OnOpponentFound( Cmd_findOpponent.Response response )
		{
			_lockFind = false;

			DialogWait.HideModal( );

			// A null opponentStats means no opponent was matched.
			if ( response.opponentStats == null )
			{
				Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Calculator.FindOpponentFailReason.NOT_FOUND);
				ShowNotFoundDialog();
			}
			else
			{

				ScreensManager.Instance.SwitchTo<PVPMatchupScreen>( s =>
				{
					( s as PVPMatchupScreen ).Setup( response, null );
				});
			}
			// Pairs with DisableAutoResolver in the server branch of FindOpponent; it is also
			// called after the bot branch, where nothing disabled it.
			Env.netflow.EnableAutoResolver();
		}

		private static bool FreeFind()
		{
			return TutorialProps.PVPIsFree;
		}

		#region Payment

		private void InitWithoutPrice()
		{
			WithPrice.SetActive( false );
			WithoutPrice.SetActive( true );
		}

		private void InitWithPrice()
		{
			WithPrice.SetActive( true );
			WithoutPrice.SetActive( false );

			// Only the icon matching _currency is shown; a currency outside these four shows none.
			SCIcon.gameObject.SetActive( _currency == CountableItemType.sc );
			HCIcon.gameObject.SetActive( _currency == CountableItemType.hc );
			TCIcon.gameObject.SetActive( _currency == CountableItemType.tc );
			FCIcon.gameObject.SetActive( _currency == CountableItemType.fc );

			Price.nonLocalizedText = UIUtil.ToShortString( _price );
		}
		#endregion

		private void FindOpponent( CountableItemType currency, long price, bool withConversion )
		{
			var bot = Env.play.rules.GetCurrentWalledGardenBot();
			if (bot != null)
			{
				// The bot branch builds the response locally: duel data from the bot, stored in
				// rules, with the opponent's victory points passed to Calculator before the shared
				// OnOpponentFound.
				Env.play.FindWGOpponent( currency, price, withConversion, ( OpponentStatsPVP oppStats ) => {
					var response = new Cmd_findOpponent.Response();
					response.duelData = Env.play.rules.CreateWalledGardenDuelData( bot );
					response.opponentStats = oppStats;
					Env.play.rules.StoreDuelData( response.duelData );
					Calculator.SetOpponentVP(response.opponentStats.victoryPoints);
					OnOpponentFound( response );
				} );
			}
			else
			{
				// The auto resolver stays off while the server request is pending and is turned
				// back on in OnOpponentFound.
				Env.netflow.DisableAutoResolver();
				Env.play.FindOpponent( null, currency, price, withConversion, OnOpponentFound );
			}
		}

		private void ShowNotFoundDialog()
		{
			StandardDialog.CreateOK( 
				Strings.GetString( "LID_CANNOT_FIND_OPPONENT_TITLE" ),
				Strings.GetString( "LID_CANNOT_FIND_OPPONENT_MESSAGE" ),
				null );
		}
	}
}
