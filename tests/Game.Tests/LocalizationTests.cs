/*
 * Drives the localization layer through the engine host: each test resets it, sets Strings.Locale
 * and checks lookups by id, formatting with arguments, fallback for missing ids and labels that
 * follow a locale change. Locale is shared static state, so every test that switches to another
 * locale restores en in a finally block.
 */
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Game.Tests
{
	public class LocalizationTests
	{
		/// <summary>
		/// The object stays inactive while the UILabel and LabelLocalization are added and the id
		/// is set, and is activated only afterwards, so the components come alive with the id
		/// already in place.
		/// </summary>
		static LabelLocalization CreateLabel(string id)
		{
			var go = new GameObject("Label");
			go.SetActive(false);
			go.AddComponent<UILabel>();
			var localization = go.AddComponent<LabelLocalization>();
			localization.localizedText.Id = id;
			go.SetActive(true);
			return localization;
		}

		[Fact]
		public void LabelShowsEnglishThenGermanAfterLocaleChanges()
		{
			EngineHost.Reset();
			Strings.Locale = "en";
			try
			{
				LabelLocalization label = CreateLabel("LID_CONTINUE");
				LabelLocalization setByCode = CreateLabel("LID_CONTINUE");
				// Setting nonLocalizedText gives this label a text from code in place of the id's
				// text.
				setByCode.nonLocalizedText = "x3";
				Assert.Equal("Continue", label.label.text);

				Strings.Locale = "de";

				Assert.Equal("Weiter", label.label.text);
				Assert.Equal("Weiter", label.currentText);
				// A text set by code is not looked up, so it stays as it is.
				Assert.Equal("x3", setByCode.label.text);
			}
			finally
			{
				Strings.Locale = "en";
			}
		}

		[Fact]
		public void GetStringFormatFillsArgumentsAndGameTextsFollowTheLocale()
		{
			EngineHost.Reset();
			Strings.Locale = "en";
			try
			{
				// LID_RANK_DIGITS has two placeholders, filled here with 3 and 7.
				Assert.Equal("Ranks 3-7", Strings.GetStringFormat("LID_RANK_DIGITS", 3, 7));
				Assert.Equal("Objective: kill the boss", ObjectiveType.KillBoss.ToLocalizedStringPauseMessage());

				Strings.Locale = "de";

				Assert.Equal("Plätze 3-7", Strings.GetStringFormat("LID_RANK_DIGITS", 3, 7));
				Assert.Equal("Ziel: Töte den Boss", ObjectiveType.KillBoss.ToLocalizedStringPauseMessage());
			}
			finally
			{
				Strings.Locale = "en";
			}
		}

		[Fact]
		public void MissingIdsFallBackToEnglishThenToTheIdItself()
		{
			EngineHost.Reset();
			Strings.Locale = "de";
			try
			{
				// Not in the German table: the English text.
				Assert.Equal("Something went wrong. Try again later.", Strings.GetString("LID_UNKNOWN_ERROR"));
				// In no table: ids written as English text are shown as they are.
				Assert.Equal("x5", Strings.GetStringFormat("x{0}", 5));
				// A null id gives an empty string, not an exception.
				Assert.Equal(string.Empty, Strings.GetString(null));
				// A text of its own for the context, else the id's text.
				Assert.Equal("NETZWERKFEHLER", Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"));
				Assert.Equal("Gesperrt", Strings.GetParticularString("Unknown context", "LID_LOCKED"));

				Strings.Locale = "en";

				Assert.Equal("NETWORK ERROR", Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"));
				// The Blue context's text wraps the formatted 25 in its own color markup.
				Assert.Equal("[4fa3ff]Damage -25%[-]", Strings.GetParticularStringFormat("Blue", "LID_ARMOR_DAMAGE", 25));
			}
			finally
			{
				Strings.Locale = "en";
			}
		}

		[Fact]
		public void TheReferencesNamesReadInEveryShippedLocale()
		{
			TestGame.Boot();
			try
			{
				foreach (string locale in new[] { "en", "de" })
				{
					Strings.Locale = locale;
					// Each store item with an id must resolve to something other than the bare id,
					// in every locale listed.
					foreach (StoreItemRef item in Env.play.reference.GetAll<StoreItemRef>())
					{
						if (!string.IsNullOrEmpty(item.Get_lid()))
							Assert.NotEqual(item.Get_lid(), Env.play.GetLocalizedName(item));
					}
				}
				Assert.Equal("Medikit", Env.play.GetLocalizedName(Env.play.reference.Get<StoreItemRef>("si_medkit")));
			}
			finally
			{
				Strings.Locale = "en";
				TestGame.Quit();
			}
		}

		[Fact]
		public void TextThatDoesNotFitItsArgumentsIsShownUnformatted()
		{
			EngineHost.Reset();
			Strings.Locale = "en";

			// One argument for two placeholders: the text comes back with its placeholders still
			// in it, and no exception is thrown.
			Assert.Equal("Ranks {0}-{1}", Strings.GetStringFormat("LID_RANK_DIGITS", 3));
		}
	}
}
