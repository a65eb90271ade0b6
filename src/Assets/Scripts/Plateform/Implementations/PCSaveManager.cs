/*
 * Reads and writes save files as plain text under the persistent data folder, in one subfolder per
 * account. It also offers AES encryption with a key and IV derived from a fixed passphrase plus
 * the account name. The constructor fixes the folder and key once, so every later call on the
 * instance uses the same place and key. Load, save and delete move text as given, and encryption
 * applies only where a caller uses Encrypt or Decrypt. File work is synchronous, so the operation
 * hooks report nothing pending.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PCSaveManager : AbstractSaveManager
{
    private const string CODE = "YOUR_SAVE_PASSPHRASE";
    private string folderPath;
    private byte[] key, iv;

    public PCSaveManager(string accountName)
    {
        Rfc2898DeriveBytes derive;
        // A blank or whitespace-only name selects the shared Local folder. The passphrase doubles
        // as the salt, so the same name always yields the same key and older saves stay readable.
        if (accountName.Trim().Equals(""))
        {
            this.folderPath = Application.persistentDataPath + "/Local";
            derive = new Rfc2898DeriveBytes(CODE, Encoding.UTF8.GetBytes(CODE));
        }
        else
        {
            this.folderPath = Application.persistentDataPath + "/" + accountName;
            derive = new Rfc2898DeriveBytes(CODE + accountName, Encoding.UTF8.GetBytes(CODE + accountName));
        }

        if (!Directory.Exists(this.folderPath))
        {
            Directory.CreateDirectory(this.folderPath);
        }

        // Key and IV are consecutive 16-byte slices of one derived stream, so swapping these calls
        // would change both and older files could no longer be decrypted.
        this.key = derive.GetBytes(16);
        this.iv = derive.GetBytes(16);
    }

    public void PreLoadData()
    {
    }

    private string GetFileFullPath(string fileName)
    {
        return this.folderPath + "/" + fileName;
    }

    public string LoadFile(string fileName, out bool isCorrupted)
    {
        isCorrupted = false;
        try
        {
            string fullPath = GetFileFullPath(fileName);
            // A missing file is not corruption: it returns an empty string with isCorrupted false.
            // A read failure also returns an empty string, but with isCorrupted true.
            if (File.Exists(fullPath))
            {
                return File.ReadAllText(fullPath);
            }
            return "";
        }
        catch (System.Exception)
        {
            isCorrupted = true;
            return "";
        }
    }

    public bool SaveFile(string fileName, string save)
    {
        try
        {
            string fullPath = GetFileFullPath(fileName);
            File.WriteAllText(fullPath, save);
            return true;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    public void DeleteFile(string fileName)
    {
        try
        {
            string fullPath = GetFileFullPath(fileName);
            File.Delete(fullPath);
        }
        catch (System.Exception)
        {
        }
    }

    public string Encrypt(string input)
    {
        RijndaelManaged algorithm = new RijndaelManaged();
        MemoryStream memory = new MemoryStream();
        algorithm.Key = this.key;
        algorithm.IV = this.iv;
        ICryptoTransform encryptor = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV);
        CryptoStream crypto = new CryptoStream(memory, encryptor, CryptoStreamMode.Write);
        StreamWriter writer = new StreamWriter(crypto);
        writer.Write(input);
        // Closing the writer flushes the last padded block into memory. Reading the buffer before
        // this would drop the tail of the ciphertext.
        writer.Close();
        crypto.Close();
        string result = System.Convert.ToBase64String(memory.ToArray());
        return result;
    }

    public string Decrypt(string input)
    {
        string output;
        RijndaelManaged algorithm = new RijndaelManaged();
        algorithm.Key = this.key;
        algorithm.IV = this.iv;
        ICryptoTransform decryptor = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV);
        // Input must be Base64 made by Encrypt with the same key. Bad Base64 throws here, and data
        // not made with this key typically fails on padding while reading.
        CryptoStream crypto = new CryptoStream(new MemoryStream(System.Convert.FromBase64String(input)), decryptor, CryptoStreamMode.Read);
        StreamReader reader = new StreamReader(crypto);
        output = reader.ReadToEnd();
        reader.Close();
        crypto.Close();
        return output;
    }

    public void Loop()
    {
    }

    public bool HasOperationInProgress()
    {
        return false;
    }

    public void OnEnd()
    {
    }

    public void Reset()
    {
    }

    public bool IsInitialized()
    {
        return true;
    }

    public bool HasLoadDemoSave()
    {
        return false;
    }
}
