/*
 * Writes and patches the 44-byte header of an uncompressed PCM WAV file. WriteWavHeader is called
 * first with an expected sample count. Once the audio data is written, UpdateWavHeaderChunksSizes
 * recomputes both size fields from the stream's real length.
 */
using System.Text;

namespace GuitarFretboard.Services
{
    public class WavService
    {
        /// <summary>
        /// This is the part of the 44-byte header counted in the RIFF size, i.e. everything after
        /// the 8-byte "RIFF"+size prefix, so RIFF size = 36 + data bytes.
        /// </summary>
        private const ushort WavHeaderLength = 36;

        public static void WriteWavHeader(Stream stream, ushort numberOfChannels, ushort bitDepth, uint sampleRate, uint numberOfSamples)
        {
            // numberOfSamples counts frames per channel. For example, 16-bit stereo with 1000
            // samples gives 2*2*1000 = 4000 data bytes and a RIFF size of 4036. This product is a
            // long, and only the first 4 of its 8 bytes are written.
            var numberOfBytes = bitDepth / 8 * numberOfChannels * numberOfSamples;
            stream.Write(Encoding.ASCII.GetBytes("RIFF"), 0, 4);
            stream.Write(BitConverter.GetBytes(numberOfBytes + WavHeaderLength), 0, 4);
            stream.Write(Encoding.ASCII.GetBytes("WAVE"), 0, 4);
            stream.Write(Encoding.ASCII.GetBytes("fmt "), 0, 4);
            // 16 is the fmt chunk size for PCM, and the format tag 1 that follows marks
            // uncompressed PCM.
            stream.Write(BitConverter.GetBytes(16), 0, 4);
            stream.Write(BitConverter.GetBytes((ushort)1), 0, 2);
            stream.Write(BitConverter.GetBytes(numberOfChannels), 0, 2);
            stream.Write(BitConverter.GetBytes(sampleRate), 0, 4);
            // Byte rate, then block align: at 44100 Hz 16-bit stereo these are 44100*2*2 = 176400
            // and 4.
            stream.Write(BitConverter.GetBytes(sampleRate * numberOfChannels * (bitDepth / 8)), 0, 4);
            stream.Write(BitConverter.GetBytes(numberOfChannels * (bitDepth / 8)), 0, 2);
            stream.Write(BitConverter.GetBytes(bitDepth), 0, 2);
            stream.Write(Encoding.ASCII.GetBytes("data"), 0, 4);
            stream.Write(BitConverter.GetBytes(numberOfBytes), 0, 4);
        }

        /// <summary>
        /// The stream must be seekable and begin with the 44-byte header. It computes data bytes as
        /// length minus 44 and writes the sizes at offsets 4 and 40. The stream is left at position
        /// 44, not at the end.
        /// </summary>
        public static void UpdateWavHeaderChunksSizes(Stream stream)
        {
            var fileSize = stream.Length - WavHeaderLength - 8;

            stream.Position = 4;
            stream.Write(BitConverter.GetBytes(fileSize + WavHeaderLength), 0, 4);

            stream.Position = 40;
            stream.Write(BitConverter.GetBytes(fileSize), 0, 4);
        }
    }
}
