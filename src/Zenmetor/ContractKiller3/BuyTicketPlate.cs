/*
 * Builds a purchase plate for one endless-mode ticket from a prefab. Create loads the prefab, sets
 * the texture and labels, and registers a hard-currency buy button that invokes the caller's
 * callback. Init must come after Create because it reads the stored ticket and button. It uses the
 * high score for the ticket's floor to choose between the buy button with score labels and the
 * not-reached label.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BuyTicketPlate : MonoBehaviour
	{
		/// <summary>
		/// Indexed by (int)Type, so the order must match the enum: Gold 0, Silver 1, Bronze 2.
		/// </summary>
		private static readonly List<string> _ticketLids = new List<string>()
		{ "LID_GOLD_TICKET", "LID_SILVER_TICKET", "LID_BRONZE_TICKET" };
		
		/// <summary>
		/// The {0} is replaced by the enum's integer, so Bronze loads ".../ticket2".
		/// </summary>
		private const string ICON_BASE_PATH = "GUI/Menu/Textures/EndlessMode/ticket{0}";
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/BuyTicketPlate";

		public enum Type
		{
			Gold,
			Silver,
			Bronze
		}

		public UITexture ticketIcon;
		public GameObject buyButton;
		public LabelLocalization ticketTitleLabel;
		public LabelLocalization notReachedLabel;

		public LabelLocalization storeyLabel;
		public LabelLocalization scoreLabel;
		private StoreBuyButton _buyButton;

		private TicketRef _ticket;
		private Action<TicketRef> _onTicketBought;

		public static BuyTicketPlate Create(TicketRef ticket, Type type, Action<TicketRef> onTicketBought)
		{
			var plate = Utils.LoadAndInstantiate(PREFAB_PATH).GetComponent<BuyTicketPlate>();
			var icon = Utils.Load(String.Format(ICON_BASE_PATH, (int)type)) as Texture;
			plate.ticketIcon.mainTexture = icon;

			var buyButton = plate.buyButton.GetComponentInChildren<StoreBuyButton>();
			plate._buyButton = buyButton;
			plate._buyButton.Widget.depth = plate.ticketIcon.depth;
			plate._ticket = ticket;
			plate._onTicketBought = onTicketBought;
			// The storey label shows floor + 1, while the not-reached label shows the raw floor.
			// For floor 4, they show 5 and 4 respectively.
			plate.storeyLabel.nonLocalizedText = Strings.GetStringFormat("LID_TICKET_STOREY_FORMAT", ticket.floor + 1);
			plate.ticketTitleLabel.nonLocalizedText = Strings.GetString(_ticketLids[(int)type]);
			plate.notReachedLabel.nonLocalizedText = Strings.GetStringFormat("LID_TICKET_STOREY_NOT_REACHED_FORMAT", ticket.floor);

			if (buyButton != null)
			{
				plate.InitBuyButton();
			}

			return plate;
		}

		/// <summary>
		/// A floor missing from the dictionary leaves score at 0, so only a positive high score
		/// counts as reached. For {4: 12345} with floor 4, the buy button and score labels are
		/// shown and the score is formatted with "n0" as 12,345 in cultures that group with commas.
		/// </summary>
		public void Init(Dictionary<int, long> endlessModeHiScorePerFloor)
		{
			long score;
			endlessModeHiScorePerFloor.TryGetValue(_ticket.floor, out score);
			var reached = score > 0;
			_buyButton.gameObject.SetActive(reached);
			notReachedLabel.gameObject.SetActive(!reached);
			storeyLabel.gameObject.SetActive(reached);
			scoreLabel.gameObject.SetActive(reached);
			if (reached)
			{
				scoreLabel.nonLocalizedText = Strings.GetStringFormat("LID_TICKET_SCORE_FORMAT", score.ToString("n0"));
			}
		}

		/// <summary>
		/// After each purchase the callback fires, then the method calls itself to register the
		/// button again with the same price.
		/// </summary>
		private void InitBuyButton()
		{
			_buyButton.InitRegular(CountableItemType.hc, _ticket.price, 0, 0, () =>
			{
				LangUtils.InvokeEvent(_onTicketBought, _ticket);
				// Immediately re-init the button
				// If we at this moment are  inside ticket selection list
				// It will be destroyed and recreated
				// otherwise it will stay active
				InitBuyButton();
			});
		}
	}
}
