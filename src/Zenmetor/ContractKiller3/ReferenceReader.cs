/*
 * Loads the default offline reference in one of two forms: XML text from the GameProperties asset,
 * or a ".bin" file beside the export path. Each loader parses the tables, runs post-load
 * processing and then refreshes entities, in that order, either synchronously or as a chained
 * operation.
 */
using System;
using System.IO;
using System.Text;
using Zenmetor.AOps;
using Zenmetor.AOps.Coroutines;
using Zenmetor.AOps.StubOperation;

namespace Zenmetor.ContractKiller3
{
	public static class ReferenceReader
	{
		public static Stream ReadDefaultOffline()
		{
            // The asset text is re-encoded as UTF-8 into a new MemoryStream. A missing asset makes
            // the .text access throw.
            return new MemoryStream(Encoding.UTF8.GetBytes(GameProperties.Load().DefaultOfflineConfig.text));
		}

		public static Stream ReadDefaultOfflineOverride()
		{
			return new MemoryStream (Encoding.UTF8.GetBytes( GameProperties.Load ().DefaultOfflineOverride.text));
		}

		public static Stream ReadDefaultOfflineBinary()
		{
            // Any failure to open the file returns null instead of throwing; the caller owns and
            // must dispose a returned stream.
            try
            {
                return File.OpenRead(GameProperties.Load().DefaultOfflineConfigPath + ".bin");
            }
            catch (Exception)
            {
                return null;
            }
		}

		public static Reference ParseBinary(Stream data)
		{
			BinaryReference reference = new BinaryReference();
			// ParseTablesInRow disposes data through BinaryConfigReader's using block, so the
			// stream is unusable once this returns.
			reference.ParseTablesInRow(data);
			reference.PostLoadProcessInRow();
			reference.RefreshEntitiesInRow();
			
			return reference;
		}

		/// <summary>
		/// The stream is disposed as soon as table parsing completes, before post-load processing
		/// and refresh run. A binary file that can't be opened fails the operation.
		/// </summary>
		public static IFunc<Reference> ReadDefaultOfflineBinaryOp()
		{
			Stream data = ReadDefaultOfflineBinary();
			if (data == null)
				return AssertOperation.Check(false, "The binary reference can't be opened").ToFunc(_ => (Reference)null);
			var reference = new BinaryReference();
			return reference.ParseTables(data)
				.Do(_ => data.Dispose())
					.Chain(_ => reference.postLoadProcess())
					.Chain(_ => reference.RefreshEntities())
					.WithResult((op, op2) => reference);	
		}


        /// <summary>
        /// Parses the XML default with the base Reference, not BinaryReference, using the same
        /// parse, post-load and refresh order.
        /// </summary>
        public static Reference ReadDefaultOfflineAndParse()
        {
            Stream stream = ReadDefaultOffline();
            Reference referenceReader = new Reference();
            referenceReader.ParseTablesInRow(stream);
            referenceReader.PostLoadProcessInRow();
            referenceReader.RefreshEntitiesInRow();
            return referenceReader;
        }
	}
}
