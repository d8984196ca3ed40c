using System;
using System.IO;
using System.Text;

/// <summary>
/// Writes a text file line by line, each line encrypted on its own with Crypter and stored as one
/// Base64 line. The key is text: its UTF-8 bytes are the AES key, so it must be 16, 24 or 32
/// bytes long. The file is created or overwritten. Close may be called more than once.
/// </summary>
public class EncryptedLocalWriter
{
    private readonly Crypter _crypter;
    private StreamWriter _writer;

    public EncryptedLocalWriter(string path, string key, byte[] iv)
    {
        _crypter = new Crypter(ToHex(key), iv);
        _writer = new StreamWriter(path, false, new UTF8Encoding(false));
    }

    public void WriteLine(string line)
    {
        _writer.WriteLine(_crypter.encrypt(line));
    }

    public void Close()
    {
        if (_writer != null)
        {
            _writer.Close();
            _writer = null;
        }
    }

    /// <summary>
    /// Crypter reads its key as hex, so the text key is passed as the hex of its bytes.
    /// </summary>
    internal static string ToHex(string key)
    {
        return BitConverter.ToString(Encoding.UTF8.GetBytes(key)).Replace("-", string.Empty);
    }
}
