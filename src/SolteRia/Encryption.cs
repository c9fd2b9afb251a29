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

        public bool DecryptFile(ref string FileContent, string SourcePath, int DataLength = 0)
        {
            StringBuilder Buffer = new StringBuilder();
            byte[] RawFileContent;

            try
            {
                RawFileContent = File.ReadAllBytes(SourcePath);

                if (DataLength > 0)
                    Array.Resize(ref RawFileContent, DataLength);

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

                    Buffer.Append((char)CorrectValue);
                }

                FileContent = Buffer.ToString();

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
            byte[] RawFileContent = new byte[FileContent.Length * 2];
            uint BoxValue, OutCounter;
            Random rnd = new Random();

            OutCounter = 0;
            for (counter = 0; counter < FileContent.Length; counter++)
            {
                Random_A = (byte)rnd.Next(1, 3);
                Random_B = (byte)rnd.Next(1, 15);

                BoxValue = (((uint)Random_A << 13) & 0xE000) | ((uint)FileContent[counter] + (uint)Random_A << 4) | Random_B;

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
