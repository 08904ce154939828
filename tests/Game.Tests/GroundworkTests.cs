/*
 * Checks two groundwork pieces: JSONCodec decoding a server reply written with short keys into
 * CktvReplayData, with the server namespace prefix passed alongside, and
 * Utils.DecompressStringLZ4, which unpacks Base64 LZ4 text and hands other text back as it is.
 */
using System;
using System.IO;
using System.Text;
using Compression;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using Xunit;

namespace Game.Tests
{
	public class GroundworkTests
	{
		/// <summary>
		/// The namespace of the server reply types, given to the decoder together with the JSON.
		/// </summary>
		const string ServerPrefix = "Zenmetor.ContractKiller3.Game.Server.";

		[Fact]
		public void JSONCodecDecodesReplyWithNestedListsAndShortKeys()
		{
			// The keys are the reply's short forms (Rev, CWF, flog and so on), which the asserts
			// read back through the long field names; no defender state is given, so that field
			// stays null.
			string json = "{\"Rev\":2,\"tTr\":15,\"CWF\":\"field_1\",\"dc\":\"Def\",\"ac\":\"Att\",\"flog\":[" +
				"{\"coord\":{\"row\":2,\"col\":3},\"endTime\":\"2016-05-01T10:00:00Z\"," +
				"\"aState\":{\"skinId\":\"s1\",\"nick\":\"Bob\",\"power\":100,\"tier\":1.5,\"dPower\":7,\"rank\":1}," +
				"\"win\":true,\"trophiesWon\":3,\"fOpenedTT\":[{\"row\":1,\"col\":1},{\"row\":1,\"col\":2}]," +
				"\"triTpars\":{\"0\":true,\"4\":false}}]}";

			CktvReplayData replay = JSONCodec.Decode<CktvReplayData>(json, ServerPrefix);

			Assert.Equal(2, replay.replayVersion);
			Assert.Equal("field_1", replay.clanWarFieldId);
			CktvFightLog fight = Assert.Single(replay.fightLogs);
			// Coord's row and col are readonly fields.
			Assert.Equal(new Coord(2, 3), fight.coord);
			// The endTime text ends in Z, and comparing after ToUniversalTime keeps the check
			// independent of the machine's time zone.
			Assert.Equal(new DateTime(2016, 5, 1, 10, 0, 0, DateTimeKind.Utc), fight.endTime.ToUniversalTime());
			Assert.Equal("Bob", fight.attackerState.nickName);
			Assert.Equal(7, fight.attackerState.dronePower);
			Assert.Null(fight.defenderState);
			Assert.Equal(new[] { new Coord(1, 1), new Coord(1, 2) }, fight.fogOpenedThisTurn);
			// The triTpars object's "4" key is read back through an integer index, as the entry
			// set to false.
			Assert.False(fight.triggeredTraps[4]);
		}

		[Fact]
		public void CompressedAttributeTextIsUnpackedAndPlainTextPassesThrough()
		{
			string text = "[\"weapon_ak\",\"weapon_ak\",\"weapon_ak\",\"weapon_m4\"]";
			var packed = new MemoryStream();
			// The compressed bytes go to the decompressor as Base64, the form in which it takes
			// them.
			LZ4Encoder.Compress(Encoding.UTF8.GetBytes(text), packed);

			Assert.Equal(text, Utils.DecompressStringLZ4(Convert.ToBase64String(packed.ToArray())));
			// A plain number, or text that happens to be valid Base64, is not compressed data.
			Assert.Equal("1461234567", Utils.DecompressStringLZ4("1461234567"));
			Assert.Equal("true", Utils.DecompressStringLZ4("true"));
		}
	}
}
