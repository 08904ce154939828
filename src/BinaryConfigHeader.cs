/*
 * Writes and checks a fixed three-byte marker at the start of a binary config stream.
 * DataStartsWith reads the marker and then puts the stream position back on every path, so a
 * caller can test the data and still read it from the same place.
 */
using System.IO;

public static class BinaryConfigHeader 
{
	private static readonly byte[] Header = new byte []{ 66, 73, 78};

	public static void Write(BinaryWriter writer)
	{
		writer.Write (Header);
	}

	public static byte [] Read(Stream reader)
	{
		byte[] result = new byte[Header.Length];
		int count = reader.Read (result, 0, Header.Length);

		return result;
	}
	
	public static bool DataStartsWith(Stream stream)
	{
        long oldPos = stream.Position;
		byte[] data = Read (stream);
		if (data.Length < Header.Length)
        {
            stream.Position = oldPos;
			return false;
        }

		for(int i = 0; i < Header.Length; i++)
		{
			if (data[i] != Header[i])
            {
                stream.Position = oldPos;
				return false;
            }
		}

        stream.Position = oldPos;
		return true;
	}
}
