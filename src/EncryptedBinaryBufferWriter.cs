/// <summary>
/// A BinaryBufferWriter whose output is scrambled, so the saved file is not plain text. The
/// scrambling is an XOR with a fixed key and the byte position; applying it twice gives the
/// original bytes back.
/// </summary>
public class EncryptedBinaryBufferWriter : BinaryBufferWriter {

	private static readonly byte[] KEY = System.Text.Encoding.ASCII.GetBytes("b1nBuff3rK3y");

	public override byte[] Serialize() {
		return Scramble(base.Serialize());
	}

	public static byte[] Scramble(byte[] buffer) {
		if(buffer == null) {
			return null;
		}

		byte[] result = new byte[buffer.Length];
		for(int i = 0; i < buffer.Length; i++) {
			result[i] = (byte)(buffer[i] ^ KEY[i % KEY.Length] ^ (i & 0xFF));
		}
		return result;
	}
}
