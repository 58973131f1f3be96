/*
 * Converts a tgs file into OBJ-style text and opens it through ObjLoader. decrypt checks a fixed
 * header and decrypts the payload in 128-byte chunks, alternating between two AES-CBC decryptors.
 * It writes the result to a temp file, inflates it with zlib, and walks the inflated buffer as
 * records of base values plus 16-bit offsets, writing one text line per item. Start must run
 * before Converter because it builds the cipher object the decryptors come from.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Ionic.Zlib;

public class Tgscoverter : SingletonMonoBehaviour<Tgscoverter>
{
    /// <summary>
    /// Set up in Start as CBC with 128-bit blocks. The first has padding off, so every chunk its
    /// decryptors receive must be whole 16-byte blocks.
    /// </summary>
    RijndaelManaged m_NormeDorAes_1;
    RijndaelManaged m_NormeDorAes_2;
    
    /// <summary>
    /// Chunk size in bytes for the payload loop, not the cipher block size: each chunk holds eight
    /// 16-byte AES blocks.
    /// </summary>
    int AES_block = 128;

    string FILE_TYPE = "tgs0";

    /// <summary>
    /// Compared with the two-byte version field at offset 4.
    /// </summary>
    uint CONVERTER_VERSION = 1;

    /// <summary>
    /// Byte length of each of the two IV slots that follow the header.
    /// </summary>
    int IV_LENGTH = 16;

    // Start is called before the first frame update
    void Start()
    {
        m_NormeDorAes_1 = new RijndaelManaged();
        m_NormeDorAes_1.Mode = CipherMode.CBC;
        m_NormeDorAes_1.BlockSize = 128;
        m_NormeDorAes_1.Padding = PaddingMode.None;

        Debug.Log("FeedbackSize: " + m_NormeDorAes_1.FeedbackSize);
        Debug.Log("FeedbackSize: " + m_NormeDorAes_1.FeedbackSize);
        Debug.Log("Padding: " + m_NormeDorAes_1.Padding);
        Debug.Log(m_NormeDorAes_1.BlockSize);

        m_NormeDorAes_2 = new RijndaelManaged();
        m_NormeDorAes_2.Mode = CipherMode.CBC;
        m_NormeDorAes_2.BlockSize = 128;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Converter(string _path)
    {
        // The whole file is read into memory; decrypt produces all of the output.
        byte[] fileBytes = File.ReadAllBytes(_path);

        Debug.Log(fileBytes.ToString());

        decrypt(fileBytes);

        byte[] key = System.Text.Encoding.ASCII.GetBytes("KEY_PLACEHOLDER");
    }

    private void decrypt(byte[] cipherTextData)
    {
        Debug.Log("<color=#83CE8D>Start conver tgs file...</color>");
        

        // Header as read here: 4 ASCII type characters, a 2-byte version at offset 4, a 4-byte
        // header length at offset 6 and a 4-byte data length at offset 10, all in machine byte
        // order via BitConverter. A file shorter than 14 bytes throws before these checks.
        string fileType = new string(Encoding.ASCII.GetChars(cipherTextData, 0, 4));
        if (fileType != FILE_TYPE)
        {
            Debug.Log("Not TGS file...");
            return;
        }

        Debug.Log("file type: " + fileType);

        uint fileVersion = BitConverter.ToUInt16(cipherTextData, 4);
        if (fileVersion != CONVERTER_VERSION)
        {
            Debug.Log("TGS file version is not supported...");
            return;
        }

        Debug.Log("file version: " + fileVersion);

        int HEADER_LENGTH = BitConverter.ToInt32(cipherTextData, 6);
        Debug.Log("HEADER_LENGTH: " + HEADER_LENGTH);

        int DATA_LENGTH = BitConverter.ToInt32(cipherTextData, 10);
        Debug.Log("DATA_LENGTH: " + DATA_LENGTH);

        // The header length must leave room for the two IV slots, and the data length may not
        // exceed the file size.
        if (HEADER_LENGTH < 0 || HEADER_LENGTH > cipherTextData.Length - IV_LENGTH * 2 ||
            DATA_LENGTH < 0 || DATA_LENGTH > cipherTextData.Length)
        {
            Debug.Log("TGS file header is invalid...");
            return;
        }

        int counter = HEADER_LENGTH;

        // The dash-separated hex string is only used for logging. The bytes handed to the
        // decryptors as IVs are copied from fixed offsets 34 and 50, whatever HEADER_LENGTH is.
        string iv1 = BitConverter.ToString(cipherTextData, counter, IV_LENGTH);
        Debug.Log("IV1: " + iv1);

        byte[] _v1 = System.Text.Encoding.ASCII.GetBytes(iv1);
        byte[] tempKey1 = new byte[16];
        Array.Copy(cipherTextData, 32 + 2, tempKey1, 0, 16);

        counter += 16;

        string iv2 = BitConverter.ToString(cipherTextData, counter, IV_LENGTH);
        Debug.Log("IV2: " + iv2);

        byte[] _v2 = System.Text.Encoding.ASCII.GetBytes(iv2);
        byte[] tempKey2 = new byte[16];
        Array.Copy(cipherTextData, 32 + 2 + 16, tempKey2, 0, 16);

        // counter now sits past both IV slots, so the payload starts at HEADER_LENGTH + 32.
        counter += 16;



        byte[] key16B = Encoding.ASCII.GetBytes("KEY1_PLACEHOLDER");
        byte[] key16B_2 = Encoding.ASCII.GetBytes("KEY2_PLACEHOLDER");


        // Two decryptors with separate keys and IVs. Even loopCount chunks go through the first
        // and odd chunks through the second, each as its own TransformFinalBlock call.
        ICryptoTransform decObj = m_NormeDorAes_1.CreateDecryptor(key16B, tempKey1);
        ICryptoTransform decObj_2 = m_NormeDorAes_1.CreateDecryptor(key16B_2, tempKey2);



        int sursor = 66;
        byte[] thirdLayer = new byte[DATA_LENGTH];

        // Existing temp files are deleted so each run starts from empty files. The decrypted
        // stream goes to the first file and the inflated bytes go to the second.
        string tempFilePath = Application.persistentDataPath + "/_coverTempFile";
        string tempFilePath_unzip = Application.persistentDataPath + "/_uzipTempFile";

        if (File.Exists(tempFilePath))
        {
            File.Delete(tempFilePath);
        }

        if (File.Exists(tempFilePath_unzip))
        {
            File.Delete(tempFilePath_unzip);
        }

        FileStream fs = File.Create(tempFilePath);

        // Before decryption, the first byte of each chunk is XORed with this constant and the
        // second byte with the chunk's raw first byte.
        byte firstHead = 0xDA;

        int loopCount = 0;

        while (counter < cipherTextData.Length)
        {
            byte firstByte = (byte)(cipherTextData[counter] ^ firstHead);

            byte[] byteArrayInput;


            // Full 128-byte chunks are taken while they fit, then the remaining tail; for example,
            // a 300-byte payload splits into 128, 128 and 44.
            if (cipherTextData.Length >= counter + 2)
            {
                byte secondByte = (byte)(cipherTextData[counter] ^ cipherTextData[counter + 1]);

                if (counter + AES_block <= cipherTextData.Length)
                {
                    if (counter + AES_block == cipherTextData.Length)
                    {
                        Debug.Log("最後一輪 " + loopCount + ", index: " + counter);
                    }

                    byteArrayInput = new byte[AES_block];
                    byteArrayInput[0] = firstByte;
                    byteArrayInput[1] = secondByte;
                    Array.Copy(cipherTextData, counter + 2, byteArrayInput, 2, AES_block - 2);
                }
                else
                {
                    int restLen = cipherTextData.Length - counter;
                    byteArrayInput = new byte[restLen];
                    byteArrayInput[0] = firstByte;
                    byteArrayInput[1] = secondByte;
                    Array.Copy(cipherTextData, counter + 2, byteArrayInput, 2, restLen - 2);
                }
            }
            else
            {
                Debug.Log("@@.....");
                int restLen = cipherTextData.Length - counter + AES_block;
                byteArrayInput = new byte[restLen];
                byteArrayInput[0] = firstByte;
            }

            byte[] decOut;

            if (loopCount % 2 == 0)
            {
                decOut = decObj.TransformFinalBlock(byteArrayInput, 0, byteArrayInput.Length);
            }
            else
            {
                decOut = decObj_2.TransformFinalBlock(byteArrayInput, 0, byteArrayInput.Length);
            }
                

            

            // Every chunk ending below DATA_LENGTH is written whole. The final one writes
            // DATA_LENGTH - loopCount*128 - 32 bytes; for example, DATA_LENGTH 300 at loopCount 2
            // writes 12, for 268 bytes in total.
            if ((loopCount + 1) * AES_block < DATA_LENGTH)
            {
                fs.Write(decOut, 0, decOut.Length);
            }
            else
            {
                int lenght2 = DATA_LENGTH - loopCount * AES_block - IV_LENGTH * 2;

                fs.Write(decOut, 0, lenght2);
            } 

            loopCount++;

            counter += AES_block;
        }

        Debug.Log("<color=#176518>----AES decryption END----</color>");

        fs.Close();

        Debug.Log("<color=#176518>-----Unzip-----</color>");

        // The inflated bytes are kept on disk and returned in memory, and parsing uses the
        // in-memory copy.
        byte[] uncompressedBuffer = ZlibExtract(tempFilePath, tempFilePath_unzip);

        Debug.Log("<color=#176518>-----Unzip END-----</color>");


        string fileName = Application.persistentDataPath + "/_tempObj.obj";

        if (File.Exists(fileName))
        {
            File.Delete(fileName);
        }

        FileStream objFile = File.Create(fileName);

        int cursor = 0;

        // Each record is a 4-byte marker compared as its hex text, one ASCII command character, a
        // uint32 item count, loopTime base values, and then itemSize rows of loopTime int16
        // offsets. Any other marker or command ends the loop.
        while (true)
        {
            string valueType = BitConverter.ToString(uncompressedBuffer, cursor, 4);
            cursor += 4;

            if (valueType == "00-00-3D-02")
            { }
            else
            {
                break;
            }

            char[] commandType = Encoding.ASCII.GetChars(uncompressedBuffer, cursor, 1);
            cursor += 1;

            float[] num = new float[3];
            int[] num2 = new int[3];

            string fileComment;
            int loopTime;
            int deno;
            string deciType;
            string numFormat;

            // 'v' means 3 floats with offsets in hundredths; 'f' means 3 int32 values with offsets
            // added as is; 'P' means 6 floats with offsets in thousandths, tab-separated and with
            // no prefix.
            if (commandType[0] == 'v')
            {
                fileComment = "v ";
                loopTime = 3;
                deno = 100;
                deciType = "float";
                numFormat = "{0:F6} ";
                num = new float[3];
            }
            else if (commandType[0] == 'f')
            {
                fileComment = "f ";
                loopTime = 3;
                deno = 1;
                deciType = "int";
                numFormat = "{0:F0} ";
                num2 = new int[3];
            }
            else if (commandType[0] == 'P')
            {
                fileComment = string.Empty;
                loopTime = 6;
                deno = 1000;
                deciType = "float";
                numFormat = "{0:F3}\t";
                num = new float[6];
            }
            else //端點
            {
                break;
            }


            string fileCommentBase = fileComment;


            UInt32 itemSize = BitConverter.ToUInt32(uncompressedBuffer, cursor);

            cursor += 4;

            for (int i = 0; i < loopTime; i++)
            {
                if (deciType == "float")
                {
                    num[i] = BitConverter.ToSingle(uncompressedBuffer, cursor);

                    fileComment += string.Format(CultureInfo.InvariantCulture, numFormat, num[i]);

                    cursor += 4;

                    
                }
                else if (deciType == "int")
                {
                    num2[i] = BitConverter.ToInt32(uncompressedBuffer, cursor);

                    fileComment += string.Format(numFormat, num2[i]);

                    cursor += 4;

                    
                }
            }


            // The rows need itemSize*loopTime*2 bytes. The long cast keeps the product from
            // overflowing, and a short record stops parsing before its base line is written.
            if ((long)itemSize * loopTime * 2 > uncompressedBuffer.Length - cursor)
            {
                break;
            }

            fileComment += "\n";

            // The true flag only affects GetPreamble; GetBytes emits no byte order mark, so the
            // lines are plain UTF-8.
            byte[] tempLine = new UTF8Encoding(true).GetBytes(fileComment);



            objFile.Write(tempLine, 0, tempLine.Length);

            for (int i = 0; i < itemSize; i++)
            {
                fileComment = fileCommentBase;

                if (deciType == "float")
                {
                    float[] tempInt = new float[loopTime];

                    for (int m = 0; m < loopTime; m++)
                    {
                        tempInt[m] = BitConverter.ToInt16(uncompressedBuffer, cursor);
                        cursor += 2;

                        // tempInt is float, so this is float division; for example, base 1.5 plus
                        // offset 25 over 100 gives 1.75. Floats use invariant culture so the
                        // separator is always a dot.
                        float transData = num[m] + tempInt[m] / deno;

                        fileComment += string.Format(CultureInfo.InvariantCulture, numFormat, transData);
                    }
                }
                else if (deciType == "int")
                {
                    int[] tempInt = new int[loopTime];

                    for (int m = 0; m < loopTime; m++)
                    {
                        tempInt[m] = BitConverter.ToInt16(uncompressedBuffer, cursor);
                        cursor += 2;

                        // Integer division by a deno of 1 leaves the offset unchanged.
                        int transData = num2[m] + tempInt[m] / deno;

                        fileComment += string.Format(numFormat, transData);
                    }
                }

                fileComment += "\n";

                byte[] tempLine2 = new UTF8Encoding(true).GetBytes(fileComment);

                objFile.Write(tempLine2, 0, tempLine2.Length);
            }

            // Parsing also ends when the cursor reaches the end of the buffer. A buffer that ends
            // inside a record header throws from BitConverter.
            if (cursor >= uncompressedBuffer.Length)
            {
                break;
            }
        }

        objFile.Close();

        Debug.Log("convert finish...");

        ObjLoader.Instance.OpenConverObj(fileName);
    }

    /// <summary>
    /// Inflates the whole file in one Ionic ZlibStream call, which expects zlib framing, then saves
    /// the result to _outPath and returns it.
    /// </summary>
    private byte[] ZlibExtract(string _path, string _outPath)
    {
        byte[] compressBytes = File.ReadAllBytes(_path);

        byte[] decompressBytes = ZlibStream.UncompressBuffer(compressBytes);

        File.WriteAllBytes(_outPath, decompressBytes);

        return decompressBytes;
    }

    public void TestUrl()
    {
        string url = "https://storage.example/00000000-0000-0000-0000-000000000000.tgs?X-Amz-Algorithm=AWS4-HMAC-SHA256&X-Amz-Credential=ACCESS_KEY_PLACEHOLDER&X-Amz-Date=20160530T134350Z&X-Amz-Expires=900&X-Amz-SignedHeaders=host&X-Amz-Signature=SIGNATURE_PLACEHOLDER";
        // Takes the text between the last slash and ".tgs", leaving out the query, so a path
        // ending in /abc.tgs?x=1 logs abc.
        string lastPart = url.Substring(url.LastIndexOf("/") + 1, url.LastIndexOf(".tgs") - url.LastIndexOf("/") - 1);
        
        Debug.Log(lastPart);
    }
}
