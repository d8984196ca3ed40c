using System.IO;
using System.Text;

/// <summary>
/// Reads back a file written by EncryptedLocalWriter with the same key and IV, one decrypted line
/// per ReadLine and null at the end. A missing file reads as empty, so its signature does not
/// match and the caller treats it as invalid. Close may be called more than once.
/// </summary>
public class EncryptedLocalReader
{
    private readonly Crypter _crypter;
    private StreamReader _reader;

    public EncryptedLocalReader(string path, string key, byte[] iv)
    {
        _crypter = new Crypter(EncryptedLocalWriter.ToHex(key), iv);
        _reader = File.Exists(path) ? new StreamReader(path, Encoding.UTF8) : new StreamReader(new MemoryStream());
    }

    public string ReadLine()
    {
        string line = _reader.ReadLine();
        return line == null ? null : _crypter.decrypt(line);
    }

    public void Close()
    {
        if (_reader != null)
        {
            _reader.Close();
            _reader = null;
        }
    }
}
