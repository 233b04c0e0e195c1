using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Reads back what BinaryBufferWriter wrote. A null, short or damaged buffer reads as empty, so
/// every getter gives its default.
/// </summary>
public class BinaryBufferReader {

	private Dictionary<string, string> fields = new Dictionary<string, string>();

	public BinaryBufferReader(byte[] buffer) {
		if(buffer == null || buffer.Length < 8) {
			return;
		}

		try {
			int bodyLength = buffer.Length - 4;
			BinaryReader reader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8);
			reader.BaseStream.Position = bodyLength;
			if(reader.ReadInt32() != BinaryBufferWriter.Checksum(buffer, bodyLength)) {
				return;
			}

			reader.BaseStream.Position = 0;
			Dictionary<string, string> read = new Dictionary<string, string>();
			int count = reader.ReadInt32();
			for(int i = 0; i < count; i++) {
				string name = reader.ReadString();
				bool hasValue = reader.ReadBoolean();
				read[name] = hasValue ? reader.ReadString() : null;
			}
			fields = read;
		}
		catch(System.Exception) {
			// Damaged past the checksum: keep the defaults.
		}
	}

	public string GetString(string name, string defaultValue) {
		string value;
		if(fields.TryGetValue(name, out value) && value != null) {
			return value;
		}
		return defaultValue;
	}
}
