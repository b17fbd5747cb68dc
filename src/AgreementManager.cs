/*
 * Keeps a set of boolean agreement flags by key, stored as AES-encrypted JSON in agree.ini under
 * the application data directory. load decrypts and parses the file into a dictionary, and save
 * serializes the dictionary and encrypts it back. Both derive the same key and IV from the
 * machine's PCID. IsAgreed and Agree each do a fresh load and swallow every exception, so a
 * missing, unreadable or undecryptable file reads as "not agreed", and an Agree that fails does so
 * silently.
 */
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Lanrovia.Common
{
    public class AgreementManager
    {
        static string agreeFileName
        {
            get
            {
                return Path.Combine( TorsaviaApplicationUtilBase.CurrentUtil.ApplicationDataDirectory,"agree.ini");
            }
        }

        static Dictionary<string, bool> load()
        {
            dynamic dyn = null;
            if (File.Exists(agreeFileName))
            {
                // The PCID must have at least 16 characters for Substring(0, 16), and those
                // characters must encode to exactly 16 UTF-8 bytes to fit the 128-bit block size
                // as the IV.
                var key = TorsaviaApplicationUtilBase.CurrentUtil.PCID;
                var aes = new AesManaged();
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.IV = Encoding.UTF8.GetBytes(key.Substring(0, 16));
                // The 32 bytes that KeySize 256 needs come from the PCID's SHA-256 hash, converted
                // by the two Api helpers; save derives the key the same way, which is what lets
                // the two round-trip.
                aes.Key = Api.GetByteForm16String(Api.GetSha256HashString(key));
                aes.Padding = PaddingMode.PKCS7;
                byte[] buffer = null;
                using (FileStream fs = new FileStream(agreeFileName, FileMode.Open))
                {
                    buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    
                }

                var bytes = aes.CreateDecryptor().TransformFinalBlock(buffer, 0, buffer.Length);
                // The decrypted bytes are read as UTF-8 JSON. When the file does not exist, an
                // empty DynamicJson is used instead, and load returns an empty dictionary.
                dyn = Codeplex.Data.DynamicJson.Parse(Encoding.UTF8.GetString(bytes));
            }
            else
            {
                dyn = new Codeplex.Data.DynamicJson();
            }
            var dict = new Dictionary<string, bool>();
            foreach (var item in dyn)
            {
                // Only entries that carry both Key and Value are kept. A repeated Key makes Add
                // throw, and the public callers swallow that exception.
                if (item.IsDefined("Key") && item.IsDefined("Value"))
                {
                    dict.Add(item.Key, (bool)item.Value);
                }
            }
            return dict;
        }

        static void save(Dictionary<string, bool> dic)
        {
            var key = TorsaviaApplicationUtilBase.CurrentUtil.PCID;
            var aes = new AesManaged();
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.IV = Encoding.UTF8.GetBytes(key.Substring(0, 16));
            aes.Key = Api.GetByteForm16String(Api.GetSha256HashString(key));
            aes.Padding = PaddingMode.PKCS7;
            var str = Codeplex.Data.DynamicJson.Serialize(dic);
            var buffer = Encoding.UTF8.GetBytes(str);


            // FileMode.Create replaces any existing file, so each save writes out the whole
            // dictionary.
            var bytes = aes.CreateEncryptor().TransformFinalBlock(buffer, 0, buffer.Length);
            using (FileStream fs = new FileStream(agreeFileName, FileMode.Create))
            {
                fs.Write(bytes, 0, bytes.Length);
            }
     
        }


        /// <summary>
        /// キーのID値で、協定を結んだかどうかを返す
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        static public bool IsAgreed(string key)
        {
            try
            {
                var dic = load();
                // An unknown key gives false, and so does any failure while loading.
                if (dic.ContainsKey(key))
                {
                    return dic[key];
                }
            }
            catch
            {
                
            }
            return false;
        }


        /// <summary>
        /// キーのID値で協定を結ぶ
        /// </summary>
        /// <param name="key"></param>
        static public void Agree(string key)
        {
            try
            {
                // The current flags are loaded first so that the other keys survive the rewrite.
                // Setting through the indexer makes a repeated Agree for the same key harmless,
                // and a load failure means nothing is saved.
                var dic = load();
                dic[key] = true;
                save(dic);
            }
            catch
            {
            }
        }
    }
}
