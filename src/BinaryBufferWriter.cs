using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Collects named fields and writes them as one buffer: the field count, each name and value,
/// then a checksum of everything before it, so a reader can tell a damaged buffer.
/// </summary>
public class BinaryBufferWriter {

	private List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

	public void AddField(string name, string value) {
		fields.Add(new KeyValuePair<string, string>(name, value));
	}

	public virtual byte[] Serialize() {
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
		writer.Write(fields.Count);
		for(int i = 0; i < fields.Count; i++) {
			writer.Write(fields[i].Key);
			// A null value is kept as absent, so the reader gives its default.
			writer.Write(fields[i].Value != null);
			if(fields[i].Value != null) {
				writer.Write(fields[i].Value);
			}
		}
		writer.Flush();
		writer.Write(Checksum(stream.GetBuffer(), (int)stream.Length));
		writer.Flush();
		return stream.ToArray();
	}

	public static int Checksum(byte[] buffer, int length) {
		int sum = 17;
		for(int i = 0; i < length; i++) {
			sum = unchecked(sum * 31 + buffer[i]);
		}
		return sum;
	}
}
