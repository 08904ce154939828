/*
 * Hands out a limited number of reusable tickets that gate AI actions such as shooting, relocation
 * and random animations. TicketSettings holds the limits and cooldowns for each pool, TicketSystem
 * builds one TicketPool per action from them, and callers take a ticket from a pool and call
 * Return on it when done. A pool refuses a request while its global cooldown since the last
 * hand-out is running. It also hands out only a free ticket whose own cooldown since its last
 * return has passed. The DebugOnGUI methods draw each pool as a row of cells showing free, taken
 * and cooling tickets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.AI
{
	/// <summary>
	/// Limits and cooldowns in seconds for each action pool; the two fields without initializers
	/// default to zero, so those pools have no global cooldown.
	/// </summary>
	public class TicketSettings {
		public int max_covered_shooters                     = 3;
		public float covered_shooters_ticket_cooldown       = 1.0f;
		public float covered_shooters_global_cooldown       = 0.5f;

		public int max_open_space_shooters                  = 10;
		public float open_space_shooters_ticket_cooldown    = 1.0f;
		public float open_space_shooters_global_cooldown;

		public int max_relocations                          = 1;
		public float relocation_ticket_cooldown             = 20.0f;
		public float relocation_global_cooldown             = 1.0f;

		public int max_peace_random_anims                   = 4;
		public float peace_random_anim_ticket_cooldown      = 6.0f;	
		public float peace_random_anim_global_cooldown      = 3.0f;	

		public int max_alert_random_reactions               = 2;
		public float alert_random_reaction_ticket_cooldown  = 5.0f;	
		public float alert_random_reaction_global_cooldown;	
	}


	/// <summary>
	/// Owns one pool per action kind, each built once from the settings.
	/// </summary>
	public class TicketSystem {
		public TicketSystem(TicketSettings settings)
		{
			coveredShootingTickets      = new TicketPool(settings.max_covered_shooters,
				settings.covered_shooters_ticket_cooldown, settings.covered_shooters_global_cooldown);

			openSpaceShootingTickets    = new TicketPool(settings.max_open_space_shooters,
				settings.open_space_shooters_ticket_cooldown, settings.open_space_shooters_global_cooldown);

			relocationTickets           = new TicketPool(settings.max_relocations,
				settings.relocation_ticket_cooldown, settings.relocation_global_cooldown);

			randomIdleAnimationTickets  = new TicketPool(settings.max_peace_random_anims,
				settings.peace_random_anim_ticket_cooldown, settings.peace_random_anim_global_cooldown);

			randomAlertReactionTickets  = new TicketPool(settings.max_alert_random_reactions,
				settings.alert_random_reaction_ticket_cooldown, settings.alert_random_reaction_global_cooldown);
		}

		public TicketPool coveredShootingTickets { get; private set;}
		public TicketPool openSpaceShootingTickets { get; private set;}
		public TicketPool relocationTickets { get; private set;}
		public TicketPool randomIdleAnimationTickets { get; private set;}
		public TicketPool randomAlertReactionTickets { get; private set;}		

		/// <summary>
		/// Stacks the five pools as 12-pixel rows from the top of screenRect, in the order they are
		/// built.
		/// </summary>
		public void DebugOnGUI(Rect screenRect)
		{
			Rect ticketRect = screenRect;
			ticketRect.height = 12.0f;

			coveredShootingTickets.DebugOnGUI(ticketRect);
			ticketRect.y += ticketRect.height;
			openSpaceShootingTickets.DebugOnGUI(ticketRect);
			ticketRect.y += ticketRect.height;
			relocationTickets.DebugOnGUI(ticketRect);
			ticketRect.y += ticketRect.height;
			randomIdleAnimationTickets.DebugOnGUI(ticketRect);
			ticketRect.y += ticketRect.height;
			randomAlertReactionTickets.DebugOnGUI(ticketRect);
			ticketRect.y += ticketRect.height;
		}		
	}

	public class TicketPool: ITicketPool {
		/// <summary>
		/// Ticket that stamps its return time and hands itself back to its pool through the
		/// callback.
		/// </summary>
		class TicketImpl: ITicket {
			public TicketImpl(int number, Action<TicketImpl> onReturn)
			{
				this.number = number;
				_onReturn = onReturn;
			}

			/// <summary>
			/// Starts at zero, so a fresh ticket passes the cooldown check only once Time.time
			/// exceeds the ticket cooldown.
			/// </summary>
			public float returnTimeStamp;

			public void Return() 
            {
				returnTimeStamp = UnityEngine.Time.time;

				if(_onReturn != null) 
                {
					_onReturn(this);
				}
			}		

			/// <summary>
			/// Fixed index used only to find the ticket's cell in DebugOnGUI.
			/// </summary>
			public int number { get; private set; }

			Action<TicketImpl> _onReturn;			
		}

		public TicketPool (int size, float ticketCooldown, float globalCooldown)
		{
			_ticketCooldown = ticketCooldown;
			_globalCooldown = globalCooldown;

			// init by creating all tickets
			_freeTickets = new List<TicketImpl>(size);

			List<TicketImpl> tickets = new List<TicketImpl>(size);

			for(int i = 0; i < size; ++i) {
				tickets.Add(new TicketImpl(i, OnReturnTicket));
			}

			// shuffle
			while(tickets.Count > 0) {
				// Moving random picks into the free list randomizes which numbered ticket is
				// handed out first; a size of zero leaves the pool empty, so every request fails.
				int randomIndex = UnityEngine.Random.Range(0, tickets.Count);
				_freeTickets.Add(tickets[randomIndex]);
				tickets.RemoveAt(randomIndex);
			}

			_totalTicketsCount = _freeTickets.Count;
		}

		public ITicket GetTicket()
		{
			return GetTicket(0.0f);
		}

		/// <summary>
		/// Takes the first free ticket that passes FindTicket off the free list and restarts the
		/// global cooldown; on refusal it returns null and changes nothing.
		/// </summary>
		public ITicket GetTicket(float priority01)
		{
			TicketImpl ticket = FindTicket (priority01);
			if(ticket != null) {
				_freeTickets.Remove(ticket);
				_lastTicketAcquiredTimeStamp = UnityEngine.Time.time;
			}

			return ticket;
		}

        /// <summary>
        /// Same test as GetTicket, without taking a ticket or restarting the global cooldown.
        /// </summary>
        public bool CheckTicket(float priority01)
        {
            return (FindTicket (priority01) != null);
        }

		private TicketImpl FindTicket(float priority)
		{
			// find it if no global cooldown
			// finding means: a free ticket exists and (ticket savings time >= our cooldown time)
			priority = Mathf.Clamp01(priority);
            // Priority shortens the global cooldown linearly: with a 0.5 s cooldown, priority 0.5
            // needs 0.25 s since the last hand-out and priority 1 needs none.
            if (UnityEngine.Time.time < _lastTicketAcquiredTimeStamp + _globalCooldown * (1.0f - priority)) {
				return null;
			}

			// A free ticket qualifies once its return is older than the ticket cooldown; Find
			// returns the earliest match in list order, and returned tickets are appended at the
			// end.
			float edgeTime = UnityEngine.Time.time - _ticketCooldown;
			TicketImpl ticket = _freeTickets.Find((TicketImpl t) => {
				return t.returnTimeStamp < edgeTime;
			});

			return ticket;
		}

		private void OnReturnTicket(TicketImpl returnedTicket)
		{
			_freeTickets.Add(returnedTicket);
		}

		/// <summary>
		/// Builds a private skin copy and four 1x1 textures on the first call, then draws each
		/// ticket as a framed cell and restores the previous GUI skin at the end.
		/// </summary>
		public void DebugOnGUI(Rect screenRect) {
			if(_mySkin == null) {
				_mySkin = UnityEngine.Object.Instantiate(UnityEngine.GUI.skin) as GUISkin;
				_texBack = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				_texBack.SetPixel(0, 0, new Color(0.9f, 0.9f, 0.9f, 0.9f));
				_texBack.Apply();

				_texFree = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				_texFree.SetPixel(0, 0, new Color(0.2f, 0.5f, 0.2f, 0.7f));
				_texFree.Apply();
				
				_texBusy = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				_texBusy.SetPixel(0, 0, new Color(0.5f, 0.2f, 0.2f, 0.7f));
				_texBusy.Apply();

				_texFront = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				_texFront.SetPixel(0, 0, new Color(0.5f, 0.2f, 0.2f, 0.3f));
				_texFront.Apply();
			}

			UnityEngine.GUISkin oldSkin = UnityEngine.GUI.skin;
			UnityEngine.GUI.skin = _mySkin;

			float ticketWidth = screenRect.width / _totalTicketsCount;

			for(int i = 0; i < _totalTicketsCount; ++i) {
				Rect ticketRect = new Rect(screenRect.x + ticketWidth*i + 1.0f, screenRect.y + 1.0f,
					ticketWidth - 2.0f, screenRect.height - 2.0f);

				GUI.DrawTexture(ticketRect, _texBack);
				ticketRect.x += 1.0f;
				ticketRect.width -= 2.0f;
				ticketRect.y += 1.0f;
				ticketRect.height -= 2.0f;

				// Green marks a free ticket and red a taken one; a free ticket still cooling gets
				// a red overlay on its right part that shrinks as the cooldown passes, e.g.
				// progress 0.25 covers the right 75%.
				TicketImpl ticket = _freeTickets.Find(t => t.number == i);
				if(ticket != null) {
					GUI.DrawTexture(ticketRect, _texFree);
					float cooldownRestoreProgress = 0.0f;
					if(_ticketCooldown > float.Epsilon)
					{
						cooldownRestoreProgress = Mathf.Clamp01(
							(Time.time - ticket.returnTimeStamp)/_ticketCooldown);
					}
					if(cooldownRestoreProgress > float.Epsilon) {
						ticketRect.x += ticketRect.width*cooldownRestoreProgress;
						ticketRect.width *= (1.0f - cooldownRestoreProgress);
						GUI.DrawTexture(ticketRect, _texBusy);
					}

				}else {
					GUI.DrawTexture(ticketRect, _texBusy);
				}
			}

			// The translucent global overlay shrinks across the whole row in the same way; a zero
			// global cooldown draws none.
			float globalCooldownRestoreProgress = 0.0f;
			if(_globalCooldown > float.Epsilon)
			{
				globalCooldownRestoreProgress = Mathf.Clamp01(
					(Time.time - _lastTicketAcquiredTimeStamp)/_globalCooldown);
			}	
			
			if(globalCooldownRestoreProgress > float.Epsilon) {
				screenRect.x += screenRect.width*globalCooldownRestoreProgress;
				screenRect.width *= (1.0f - globalCooldownRestoreProgress);
				GUI.DrawTexture(screenRect, _texFront);
			}

			UnityEngine.GUI.skin = oldSkin;
		}

		float _ticketCooldown;
		float _globalCooldown;
		int _totalTicketsCount;
		/// <summary>
		/// Starts at zero, so requests are also refused from time zero until the global cooldown
		/// first elapses.
		/// </summary>
		float _lastTicketAcquiredTimeStamp;

		/// <summary>
		/// Holds only tickets not currently handed out; GetTicket removes them and Return appends
		/// them.
		/// </summary>
		List<TicketImpl> _freeTickets;

		UnityEngine.GUISkin _mySkin;
		UnityEngine.Texture2D _texFree;
		UnityEngine.Texture2D _texBusy;
		UnityEngine.Texture2D _texBack;
		UnityEngine.Texture2D _texFront;
	}
}
