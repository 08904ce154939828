/*
 * Tests the game's reference data, the id-keyed records it loads from XML or from a binary config.
 * Each test loads the data through the same steps the game uses and then asserts what the loaded
 * records hold. Helpers build streams from inline text or from files under the engine's Config
 * resources folder, and one helper swaps the global server time for the length of a single call.
 * The tests cover lookup by class, parsing under a comma-decimal culture, timed overrides, unknown
 * record classes, and whether a binary config matches its XML twin.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Services;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Game.Tests
{
	/// <summary>
	/// The reference: the shipped offline XML, its timed overrides and the binary config.
	/// </summary>
	public class ReferenceTests
	{
		static string ResourceFile(string name)
		{
			return Path.Combine(UnityEngine.EngineHost.ResourcesPath, "Config", name);
		}

		static Stream Text(string xml)
		{
			return new MemoryStream(Encoding.UTF8.GetBytes(xml));
		}

		/// <summary>
		/// Runs parsing, post-load processing and entity refresh in that order; the store-item test
		/// below depends on the post-load step having linked each store item to its item.
		/// </summary>
		static Reference Parse(Stream xml)
		{
			var reference = new Reference();
			reference.ParseTablesInRow(xml);
			reference.PostLoadProcessInRow();
			reference.RefreshEntitiesInRow();
			return reference;
		}

		static Reference ParseShipped()
		{
			using (Stream stream = File.OpenRead(ResourceFile("reference.xml")))
			{
				return Parse(stream);
			}
		}

		/// <summary>
		/// Installs a fresh ServerTime set to the given UTC instant and runs the action. The
		/// previous global is restored in finally, so a failing assertion cannot leave the fake
		/// clock in place for other tests.
		/// </summary>
		static T WithServerTime<T>(DateTime utcNow, Func<T> action)
		{
			var saved = Env.serverTime;
			try
			{
				Env.serverTime = new ServerTime();
				Env.serverTime.UpdateServerTime(utcNow);
				return action();
			}
			finally
			{
				Env.serverTime = saved;
			}
		}

		[Fact]
		public void ShippedReference_FindsEachRecordThroughTheClassesItIsOnlyAndLinksEachStoreItemToItsItem()
		{
			IClientRuntimeReference reference = new ReferenceWrapper(ParseShipped());

			// A record is found by its id through each class it is (an item pack as a store item), and
			// through no class it is not.
			foreach (EntityRef record in reference.GetAll<EntityRef>())
			{
				// Get must return the very instance enumerated. Find gives null for a class the
				// record is not, which equals `record as T`, so one Same covers both the match and
				// the non-match.
				Assert.Same(record, reference.Get<EntityRef>(record.id));
				Assert.Same(record as StoreItemRef, reference.Find<StoreItemRef>(record.id));
				Assert.Same(record as CurrencyRef, reference.Find<CurrencyRef>(record.id));
			}

			// After the post-load step, the item that a store item names is that record.
			foreach (StoreItemRef item in reference.GetAll<StoreItemRef>())
			{
				Assert.NotNull(item.item);
				Assert.Same(reference.Get<EntityRef>(item.item_id), item.item);
			}
		}

		[Fact]
		public void ShippedReference_ReadsItsDecimalPointsAlikeOnADeviceWhoseLocaleWritesDecimalCommas()
		{
			// CurrentCulture is thread-wide state, so it is saved here and restored in finally to
			// keep other tests on this thread from running under de-DE.
			var saved = System.Globalization.CultureInfo.CurrentCulture;
			try
			{
				// A German device, where "1.5" read in the device's format is 15.
				System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
				// The PvP boss's level "100,1.5,0.5": its power, aiming time and flash time.
				var level = ParseShipped().Get<AIBossPVPRef>("boss_pvp").boss_sets.Single();
				Assert.Equal(100f, level.max_power);
				Assert.Equal(1.5f, level.aiming_time);
				Assert.Equal(0.5f, level.flash_time);
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = saved;
			}
		}

		[Fact]
		public void OverrideFile_ChangesAnAttributeWhileItsTimingIsOn_AndRejectsAnIdTwiceInOneOverride()
		{
			// Cleared flags: not the offline proxy, whose server time is the device clock.
			TestGame.Reset();
			Reference reference = ParseShipped();
			using (Stream stream = File.OpenRead(ResourceFile("reference_override.xml")))
			{
				// The override schedule is parsed on top of the reference that is already loaded,
				// not into a new one.
				reference.ParsePatchingSchedule(stream);
			}
			var medkit = reference.Get<StoreItemRef>("si_medkit");

			// The shipped sale runs every weekend, Saturday 00:00 to Monday 00:00 UTC, on the new price only.
			Assert.Equal(70L, WithServerTime(new DateTime(2024, 6, 8, 12, 0, 0, DateTimeKind.Utc), () => medkit.Get_new_price_SC()));
			Assert.Equal(0L, WithServerTime(new DateTime(2024, 6, 12, 12, 0, 0, DateTimeKind.Utc), () => medkit.Get_new_price_SC()));
			Assert.Equal(100L, WithServerTime(new DateTime(2024, 6, 8, 12, 0, 0, DateTimeKind.Utc), () => medkit.Get_price_SC()));

			// Both record blocks name si_medkit within one override. The second insert under the
			// same key throws ArgumentException, and its message carries "Key: si_medkit".
			const string twice =
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><reference_override><override>" +
				"<timings><timing start=\"2016-01-01 00:00:00\" end=\"2030-01-01 00:00:00\" /></timings>" +
				"<records refClass=\"StoreItemRef\"><record id=\"si_medkit\" price_SC=\"1\" /></records>" +
				"<records refClass=\"StoreItemRef\"><record id=\"si_medkit\" price_HC=\"1\" /></records>" +
				"</override></reference_override>";
			Assert.Contains("Key: si_medkit", Assert.Throws<ArgumentException>(() => reference.ParsePatchingSchedule(Text(twice))).Message);
		}

		[Fact]
		public void UnknownRefClass_IsNotFoundInTheProjectAssembly()
		{
			Assert.Equal(typeof(CurrencyRef), ProjectAssembly.GetRefClassByName("CurrencyRef"));
			Assert.Null(ProjectAssembly.GetRefClassByName("NoSuchRef"));

			const string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><reference><table id=\"t\">" +
				"<records refClass=\"NoSuchRef\"><record id=\"x\" /></records></table></reference>";
			// The XML parser qualifies the refClass with the model namespace, so the error names
			// the full type.
			var e = Assert.ThrowsAny<Exception>(() => new Reference().ParseTablesInRow(Text(xml)));
			Assert.Contains("Zenmetor.ContractKiller3.Model.NoSuchRef not found", e.Message);

			// The binary reader takes the null class on and fails at its first attribute's setter lookup.
			var binary = BinaryConfig(w =>
			{
				w.Write(1);
				w.Write("NoSuchRef");
				w.Write(1);
				w.Write("id");
				w.Write(1);
				w.Write("x");
			});
			Assert.Throws<ArgumentNullException>(() => ReferenceReader.ParseBinary(binary));
		}

		[Fact]
		public void DefaultBinaryReference_ThatCantBeOpenedFailsItsReadingOperation()
		{
			// No binary export stands beside the game.
			Zenmetor.AOps.IFunc<Reference> read = ReferenceReader.ReadDefaultOfflineBinaryOp();
			Assert.True(read.isFinished);
			Assert.IsType<InvalidOperationException>(read.exception);
		}

		[Fact]
		public void BinaryConfig_ReadsIntoTheSameRefsAsItsXmlTwin()
		{
			// The XML gives every value as an attribute string; the binary twin below writes each
			// value as a typed primitive.
			const string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><reference><table id=\"t\">" +
				"<records refClass=\"CurrencyRef\"><record id=\"hc\" money_coeff=\"100.5\" lid=\"LID_HC\" /></records>" +
				"<records refClass=\"PlayerWeaponTypeRef\"><record id=\"type_heavy\" weapon_type=\"Heavy\" lid=\"LID_HEAVY\" /></records>" +
				"<records refClass=\"RewardRef\"><record id=\"reward_a\" sc=\"5000000000\" xp=\"40\" store_item_ids=\"\" />" +
				"<record id=\"reward_b\" hc=\"3\" store_item_ids=\"si_hc\" /></records>" +
				"<records refClass=\"SupportDroneRef\"><record id=\"drone\" lid=\"LID_DRONE\" fuse_redirects=\"PVE,DEALS\" /></records>" +
				"<records refClass=\"StoreItemRef\"><record id=\"si_hc\" item_id=\"hc\" amount=\"20\" hidden=\"true\" /></records>" +
				"</table></reference>";
			// Five classes appear in the same order as in the XML. Each class is written as its
			// name, an attribute count, the attribute names, a record count, and then one typed
			// value per attribute for each record, in the order of the names.
			var binary = BinaryConfig(w =>
			{
				w.Write(5);
				w.Write("CurrencyRef");
				w.Write(3); w.Write("id"); w.Write("money_coeff"); w.Write("lid");
				w.Write(1); w.Write("hc"); w.Write(100.5f); w.Write("LID_HC");
				w.Write("PlayerWeaponTypeRef");
				w.Write(3); w.Write("id"); w.Write("weapon_type"); w.Write("lid");
				w.Write(1); w.Write("type_heavy"); w.Write("Heavy"); w.Write("LID_HEAVY");
				w.Write("RewardRef");
				w.Write(5); w.Write("id"); w.Write("sc"); w.Write("hc"); w.Write("xp"); w.Write("store_item_ids");
				w.Write(2);
				// sc is written as a long because 5000000000 is outside int range. Attributes
				// absent from the XML, such as reward_a's hc and reward_b's xp, are still written,
				// as 0. The empty store_item_ids string must produce an empty list.
				w.Write("reward_a"); w.Write(5000000000L); w.Write(0L); w.Write(40); w.Write("");
				w.Write("reward_b"); w.Write(0L); w.Write(3L); w.Write(0); w.Write("si_hc");
				w.Write("SupportDroneRef");
				w.Write(3); w.Write("id"); w.Write("lid"); w.Write("fuse_redirects");
				w.Write(1); w.Write("drone"); w.Write("LID_DRONE"); w.Write("PVE,DEALS");
				w.Write("StoreItemRef");
				w.Write(4); w.Write("id"); w.Write("item_id"); w.Write("amount"); w.Write("hidden");
				// amount is written as the int 20 and hidden as the bool true; these are the
				// values Get_amount and Get_hidden are asserted to return.
				w.Write(1); w.Write("si_hc"); w.Write("hc"); w.Write(20); w.Write(true);
			});

			IReference fromXml = new ReferenceWrapper(Parse(Text(xml)));
			IReference fromBinary = new ReferenceWrapper(ReferenceReader.ParseBinary(binary));

			// The same assertions run on both references, so any difference between the two
			// readers fails on the fromBinary pass.
			foreach (IReference reference in new[] { fromXml, fromBinary })
			{
				var hc = reference.Get<CurrencyRef>("hc");
				Assert.Equal(100.5f, hc.Get_money_coeff());
				Assert.Equal("LID_HC", hc.lid);
				Assert.Equal(WeaponType.Heavy, reference.Get<PlayerWeaponTypeRef>("type_heavy").weapon_type);
				var a = reference.Get<RewardRef>("reward_a");
				Assert.Equal(5000000000L, a.sc);
				Assert.Equal(40, a.xp);
				Assert.Empty(a.store_items);
				// The id in store_item_ids resolves to the very StoreItemRef instance held by the
				// reference.
				Assert.Same(reference.Get<StoreItemRef>("si_hc"), reference.Get<RewardRef>("reward_b").store_items.Single());
				// The comma-separated list must parse into enum values in the order written.
				Assert.Equal(new[] { RedirectType.PVE, RedirectType.DEALS }, reference.Get<SupportDroneRef>("drone").fuse_redirects);
				var item = reference.Get<StoreItemRef>("si_hc");
				// Linking crosses classes: si_hc's item_id names the CurrencyRef hc.
				Assert.Same(hc, item.item);
				Assert.True(item.Get_hidden());
				Assert.Equal(20, item.Get_amount());
			}
		}

		/// <summary>
		/// Writes the header, then the caller's class data. leaveOpen keeps the MemoryStream usable
		/// after the writer is disposed and flushed, and the position is rewound to 0 so the reader
		/// starts at the header.
		/// </summary>
		static Stream BinaryConfig(Action<BinaryWriter> writeClasses)
		{
			var stream = new MemoryStream();
			using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				BinaryConfigHeader.Write(writer);
				writeClasses(writer);
			}
			stream.Position = 0;
			return stream;
		}
	}
}
