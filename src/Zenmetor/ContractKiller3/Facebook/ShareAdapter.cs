/*
 * Builds share stories for posts about weapons, player skins, level-ups, PvP wins and clan war
 * fight wins. Each public method picks a FacebookShareRef, filters it through CheckStoryRef, lets
 * CreateStoryFromRef fill the common fields, then sets a localized title and description. PvP wins
 * look first at the current event's stories and fall back to the reference data. Any exception is
 * logged to Crittercism and turned into null, so callers get null both when sharing is off and
 * when building fails.
 */
using System;

using Zenmetor.ContractKiller3.Controllers;
using Zenmetor.ContractKiller3.Model;

using Zenmetor.Crittercism;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Facebook
{
	public static class ShareAdapter
	{
		private const string SHARE_WEAPON_STORY_ID = "facebook_story_share_weapon";
		private const string SHARE_PVP_WIN_STORY_ID = "facebook_story_share_pvp_win";
		private const string SHARE_PVP_WIN_STREAK_STORY_ID = "facebook_story_share_pvp_win_streak";
		private const string SHARE_CLAN_WAR_FIGHT_WIN_STORY_ID = "facebook_story_share_clan_wars_fight_win";
		private const string SHARE_PLAYER_SKIN_STORY_ID = "facebook_story_share_player_skin";
		private const string SHARE_LEVEL_UP_STORY_ID = "facebook_story_share_reach_new_lvl";

		private const string WEAPONS_ICONS_BASE_URL_ID = "facebook_weapons_icons_base_url";
		private const string PLAYER_SKINS_ICONS_BASE_URL_ID = "facebook_player_skins_icons_base_url";

		public static Story ShareWeapon(PlayerWeaponRef weapon)
		{
			try
			{
				var storyRef = ShareAdapter.GetStoryRef(ShareAdapter.SHARE_WEAPON_STORY_ID);

				if (storyRef == null)
				{
					return null;
				}

				var result = ShareAdapter.CreateStoryFromRef(storyRef);

				// Both the title and the description get the weapon's localized name as their
				// first format argument. A null weapon throws here, and the catch below turns that
				// into a null result.
				result.obj.title = Strings.GetStringFormat(storyRef.lid_object_title, Strings.GetString(weapon.lid));
				result.obj.description = Strings.GetStringFormat(storyRef.lid_object_description, Strings.GetString(weapon.lid));

				// Add an image
				result.obj.image = new StoryImage { url = string.Format("{0}/{1}.png", RefUtils.GetString(Env.play.reference, WEAPONS_ICONS_BASE_URL_ID), weapon.id) };

				// The icon URL replaces any object_image_url set in CreateStoryFromRef. For weapon
				// id 7 it becomes the configured base URL followed by "/7.png".
				return result;
			}
			catch (Exception ex)
			{
				Crittercism.Crittercism.LogHandledException(ex);
			}

			return null;
		}

		public static Story SharePlayerSkin(PlayerBodySkinRef skin)
		{
			try
			{
				var storyRef = ShareAdapter.GetStoryRef(ShareAdapter.SHARE_PLAYER_SKIN_STORY_ID);

				// Unlike ShareWeapon, a null skin is rejected up front rather than left to the
				// catch.
				if (skin == null || storyRef == null)
				{
					return null;
				}

				var result = ShareAdapter.CreateStoryFromRef(storyRef);

				// No format arguments are passed, so the skin itself only shows through the image
				// URL.
				result.obj.title = Strings.GetStringFormat(storyRef.lid_object_title);
				result.obj.description = Strings.GetStringFormat(storyRef.lid_object_description);

				// Add an image
				result.obj.image = new StoryImage { url = string.Format("{0}/{1}.png", RefUtils.GetString(Env.play.reference, PLAYER_SKINS_ICONS_BASE_URL_ID), skin.id) };

				return result;
			}
			catch (Exception ex)
			{
				Crittercism.Crittercism.LogHandledException(ex);
			}

			return null;
		}

		public static Story ShareLevelUp(int newLevel)
		{
			try
			{
				var storyRef = ShareAdapter.GetStoryRef(ShareAdapter.SHARE_LEVEL_UP_STORY_ID);

				if (storyRef == null)
				{
					return null;
				}

				var result = ShareAdapter.CreateStoryFromRef(storyRef);

				result.obj.title = Strings.GetStringFormat(storyRef.lid_object_title, newLevel);
				// The description format receives the player's Facebook name as {0} and the level
				// as {1}.
				result.obj.description = Strings.GetStringFormat(storyRef.lid_object_description, Env.fb.credentials.name, newLevel);

				return result;
			}
			catch (Exception ex)
			{
				Crittercism.Crittercism.LogHandledException(ex);
			}

			return null;
		}

		public static Story SharePvpWin(int winStreak)
		{
			try
			{
				// If player win in both Normal & Brackets events we should use Normal event
				var eventRef = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(EventType.PVPEvent);

				if (eventRef == null || eventRef.facebookWinStory == null)
				{
					// The bracket event is used only when the normal event is missing or has no
					// win story.
					eventRef = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(EventType.PVPBracketEvent);
				}

				FacebookShareRef storyRef = null;

				// If not active event or event doesn't contain Share Stories
				if (eventRef != null && eventRef.facebookWinStory != null && eventRef.facebookWinStreakStory != null)
				{
					// Any streak of 1 or less, including 0 or a negative value, picks the
					// single-win story. A streak of 3 picks the streak story.
					storyRef = winStreak <= 1 ? eventRef.facebookWinStory : eventRef.facebookWinStreakStory;
				}

				// If storyRef is missed, use default
				storyRef = storyRef ?? (winStreak <= 1 ? Env.play.reference.Find<FacebookShareRef>(ShareAdapter.SHARE_PVP_WIN_STORY_ID) : Env.play.reference.Find<FacebookShareRef>(ShareAdapter.SHARE_PVP_WIN_STREAK_STORY_ID));

				// The check runs after the default fallback. If an event supplies both stories but
				// the chosen one is disabled, the result is null instead of the default story.
				storyRef = ShareAdapter.CheckStoryRef(storyRef);

				if (storyRef != null)
				{
					// Unlike the other PvP text, the title is read as a plain string without
					// formatting.
					var result = ShareAdapter.CreateStoryFromRef(storyRef);

					result.obj.title = Strings.GetString(storyRef.lid_object_title);
					result.obj.description = Strings.GetStringFormat(storyRef.lid_object_description, winStreak);

					return result;
				}
			}
			catch (Exception ex)
			{
				Crittercism.Crittercism.LogHandledException(ex);
			}

			return null;
		}

		public static Story ShareClanWarFightWin()
		{
			try
			{
				var storyRef = Env.play.reference.Find<FacebookShareRef>(ShareAdapter.SHARE_CLAN_WAR_FIGHT_WIN_STORY_ID);

				storyRef = ShareAdapter.CheckStoryRef(storyRef);

				if (storyRef != null)
				{
					var result = ShareAdapter.CreateStoryFromRef(storyRef);

					result.obj.title = Strings.GetString(storyRef.lid_object_title);
					result.obj.description = Strings.GetStringFormat(storyRef.lid_object_description);

					return result;
				}
			}
			catch (Exception ex)
			{
				Crittercism.Crittercism.LogHandledException(ex);
			}

			return null;
		}

		/// <summary>
		/// Returns the ref only when sharing is allowed, the ref exists and it is enabled.
		/// Otherwise it returns null, which every public method treats as "no story".
		/// </summary>
		private static FacebookShareRef CheckStoryRef(FacebookShareRef storyRef)
		{
			return Env.fb.sharingAllowed && storyRef != null && storyRef.enabled ? storyRef : null;
		}

		/// <summary>
		/// Combines the lookup by id with the filter applied by CheckStoryRef.
		/// </summary>
		private static FacebookShareRef GetStoryRef(string id)
		{
			var result = Env.play.reference.Find<FacebookShareRef>(id);

			return ShareAdapter.CheckStoryRef(result);
		}

		private static Story CreateStoryFromRef(FacebookShareRef shareRef)
		{
			// The story object URL always comes from Env.fb.shareStoryLink, and the caption is
			// always the LID_FIGHT string.
			var result = new Story
			{
				actionType = shareRef.action_type,
				obj = new StoryObject { type = shareRef.object_type, url = Env.fb.shareStoryLink },
				caption = Strings.GetString("LID_FIGHT"),
				type = shareRef.post_as_photo ? StoryType.Photo : StoryType.Post
			};

			// feed_post takes precedence over post_as_photo, so a ref with both flags set yields a
			// FeedPost.
			if (shareRef.feed_post)
			{
				result.type = StoryType.FeedPost;
			}

			// An empty or null image URL leaves obj.image unset. Weapon and skin shares overwrite
			// this field afterwards anyway.
			if (!string.IsNullOrEmpty(shareRef.object_image_url))
			{
				result.obj.image = new StoryImage { url = shareRef.object_image_url };
			}


			return result;
		}
	}
}
