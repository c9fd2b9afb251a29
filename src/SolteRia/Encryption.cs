/*
 * Scrambles text files with a per-instance 32-bit key. EncryptFile turns each UTF-8 byte of the
 * text into two output bytes that mix in random padding and the key's low 16 bits. DecryptFile
 * reverses that pairing, so both sides must use the same KeyPass and the same byte order and bit
 * layout.
 */
using System;
using System.Windows.Forms;
using System.IO;

using Microsoft.Win32;
using System.Text;

namespace SolteRia
{
    class Encryption
    {
        uint KeyPass;

        public Encryption(uint KeyPass)
        {
            this.KeyPass = KeyPass;
        }

        /// <summary>
        /// Returns false on any exception. That includes a missing file or an odd byte count, where
        /// the second read of the last pair runs past the end. A positive DataLength first cuts or
        /// zero-pads the raw bytes to that length.
        /// </summary>
        public bool DecryptFile(ref string FileContent, string SourcePath, int DataLength = 0)
        {
            byte[] RawFileContent, Buffer;

            try
            {
                RawFileContent = File.ReadAllBytes(SourcePath);

                if (DataLength > 0)
                    Array.Resize(ref RawFileContent, DataLength);
                Buffer = new byte[RawFileContent.Length / 2];

                byte BoxValueLSB, BoxValueMSB, CorrectValue, Random;
                uint counter = 0;
                while (counter < RawFileContent.Length)
                {
                    //Get Forward bytes
                    BoxValueLSB = RawFileContent[counter++];
                    BoxValueMSB = RawFileContent[counter++];

                    //Difuse upper bits using pass key
                    byte TempValue = (byte)(BoxValueLSB ^ ((KeyPass >> 8) & 0xFF));

                    //Decrypt MSB with Key
                    BoxValueMSB ^= (byte)(KeyPass & 0xFF);

                    //Get flags
                    Random = (byte)(TempValue >> 5);

                    //Convert to original
                    CorrectValue = (byte)((((TempValue & 0x1F) << 4) + ((BoxValueMSB >> 4) & 0x0F) - Random));

                    // The pair rebuilds (byte + Random) from nine bits split across both bytes.
                    // For example, key-free bytes 0x24, 0x25 give Random 1 and (0x04 << 4) + 0x2 -
                    // 1 = 0x41. Because counter has already advanced by two, counter / 2 - 1 is
                    // this pair's index.
                    Buffer[counter / 2 - 1] = CorrectValue;
                }

                //Content is UTF-8; files saved before held one Latin-1 character per value
                try
                {
                    FileContent = new UTF8Encoding(false, true).GetString(Buffer);
                }
                catch (DecoderFallbackException)
                {
                    FileContent = Encoding.GetEncoding(28591).GetString(Buffer);
                }

                return true;
            }
            catch
            {
            }

            return false;
        }

        public bool EncryptFile(ref string FileContent, string DestinationPath)
        {
            int counter;
            byte Random_A, Random_B;
            byte[] Content = Encoding.UTF8.GetBytes(FileContent);
            byte[] RawFileContent = new byte[Content.Length * 2];
            uint BoxValue, OutCounter;
            Random rnd = new Random();

            OutCounter = 0;
            for (counter = 0; counter < Content.Length; counter++)
            {
                Random_A = (byte)rnd.Next(1, 3);
                Random_B = (byte)rnd.Next(1, 15);

                // Bits 13-15 hold Random_A (1 or 2), bits 4-12 hold the byte plus Random_A (at
                // most 257, so it fits nine bits), and bits 0-3 hold Random_B (1 to 14). For
                // example, 0x41 with A 1 and B 5 gives 0x2425. Only the key's low 16 bits reach
                // the two bytes written below.
                BoxValue = (((uint)Random_A << 13) & 0xE000) | ((uint)Content[counter] + (uint)Random_A << 4) | Random_B;

                //Difuse Bits of Key into next number
                BoxValue = KeyPass ^ BoxValue;

                //Save MSB
                RawFileContent[OutCounter++] = (byte)((BoxValue & 0xFF00) >> 8);

                //Save LSB
                RawFileContent[OutCounter++] = (byte)(BoxValue & 0xFF);
            }

            try
            {
                File.WriteAllBytes(DestinationPath, RawFileContent);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
