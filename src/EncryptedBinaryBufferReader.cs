/// <summary>
/// Reads what EncryptedBinaryBufferWriter wrote: unscrambles, then reads as a plain buffer.
/// </summary>
public class EncryptedBinaryBufferReader : BinaryBufferReader {

	public EncryptedBinaryBufferReader(byte[] buffer) : base(EncryptedBinaryBufferWriter.Scramble(buffer)) {
	}
}
