/*
 * Serves strings by integer key from a table stored in an embedded manifest resource. Literals.Get
 * goes through the Dictionaries singleton, whose constructor opens the resource named by
 * Format(0). It runs the resource through ResourceDecryptor.Decrypt, then reads length-prefixed
 * strings to the end. Decrypt unmasks a header holding an optional SHA-256 check, an IV and key
 * material, then copies the body, optionally AES-decrypting it and optionally passing it through
 * p.a. StringHash computes a 32-bit FNV-1a hash of the string's chars.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

#pragma warning disable 1591
internal sealed class Literals {
  /// <summary>
  /// Interning makes equal strings share one instance; a key absent from the table throws
  /// KeyNotFoundException.
  /// </summary>
  public static string Get(int key) => string.Intern(Dictionaries.Instance.Get(key));

  public static string Format(int key) {
    var chars = "íÄðÀ".ToCharArray();
    for (var i = chars.Length - 1; i >= 0; i--)
      chars[i] = (char)(chars[i] ^ 138 ^ key);
    return new string(chars);
  }

  private delegate string Dictionary(int key);

  private sealed class Dictionaries {
    /// <summary>
    /// Static initializers run in textual order, so this delegate is set before Instance's
    /// constructor calls it; swapping the two lines would make it null there.
    /// </summary>
    private static readonly Dictionary DictionaryDeserializer = Format;
    public static readonly Dictionaries Instance = new Dictionaries();
    private Dictionary<int, string> dict;
    private Dictionaries() {
      using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream(DictionaryDeserializer(0))) {
        var stream = ResourceDecryptor.Decrypt(s);
        var end = stream.Length;
        var reader = new BinaryReader(stream);
        dict = new Dictionary<int, string>();
        while (stream.Position < end)
          dict.Add(((int)stream.Position + 86) ^ 22013, reader.ReadString());
      }
    }
    public string Get(int key) => dict[key];
  }
}

internal sealed class StringHash {
  internal static uint Compute(string data) {
    // Null yields 0, while an empty string yields the starting value 2166136261.
    if (data == null)
      return 0;
    uint hash = 2166136261;
    for (int i = 0; i < data.Length; i++) {
      // The multiply wraps modulo 2^32 in the default unchecked context.
      hash = (data[i] ^ hash) * 16777619;
    }
    return hash;
  }
}

internal class ResourceDecryptor {
  public static MemoryStream Decrypt(Stream stream) {
    const int HashSize = 4;

    var reader = new BinaryReader(stream);
    var des = new AesManaged();
    var encrypted = reader.ReadBoolean();
    var transformed = reader.ReadBoolean();

    int header = reader.ReadUInt16();
    var content = new byte[header];
    reader.Read(content, 0, header);
    var hash = new byte[HashSize];
    reader.Read(hash, 0, HashSize);
    // The 4-byte mask repeats, so content[5] is XOR-ed with hash[1].
    for (var i = 0; i < header; i++)
      content[i] = (byte)(content[i] ^ hash[i % HashSize]);
    var headerReader = new BinaryReader(new MemoryStream(content, false));

    headerReader.ReadString();
    var checkLength = headerReader.ReadInt32();
    var check = new byte[checkLength];
    headerReader.Read(check, 0, checkLength);
    var keyIncluded = headerReader.ReadBoolean();
    var ivLength = headerReader.ReadByte();
    var iv = new byte[ivLength];
    headerReader.Read(iv, 0, ivLength);
    des.IV = iv;
    var keyLength = headerReader.ReadByte();
    var key = new byte[keyLength];
    // Without an embedded key, the key is the first keyLength bytes of a 20-byte SHA-1 digest, so
    // a keyLength above 20 makes BlockCopy throw.
    if (keyIncluded) {
      headerReader.Read(key, 0, keyLength);
    } else {
      var name = Encoding.UTF8.GetBytes(Assembly.GetExecutingAssembly().FullName.ToLowerInvariant());
      Buffer.BlockCopy(new SHA1Managed().ComputeHash(name), 0, key, 0, keyLength);
    }
    des.Key = key;

    var mso = new MemoryStream();
    switch (encrypted) {
      case true:
        // The body is read from the same stream, right after the header and mask.
        using (var cryptoStream = new CryptoStream(reader.BaseStream, des.CreateDecryptor(), CryptoStreamMode.Read)) {
          switch (transformed) {
            case true:
              p.a(cryptoStream, mso);
              break;

            default:
              CopyStream(cryptoStream, mso);
              break;
          }
        }

        break;

      default:
        switch (transformed) {
          case true:
            p.a(reader.BaseStream, mso);
            break;

          default:
            CopyStream(reader.BaseStream, mso);
            break;
        }

        break;
    }

    // An empty check array skips verification.
    if (check.Length > 0)
      ParityCheck(mso, check);
    mso.Position = 0;
    return mso;
  }

  private static void CopyStream(Stream source, Stream destination) {
    var buffer = new byte[4096];
    int read;
    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
      destination.Write(buffer, 0, read);
  }

  private static void ParityCheck(MemoryStream mso, byte[] check) {
    // Rewinds because copying leaves mso at its end; Decrypt rewinds again afterwards.
    mso.Position = 0;
    using (var sha256 = new SHA256Managed()) {
      var sample = sha256.ComputeHash(mso);
      if (check.Length != sample.Length)
        throw new InvalidOperationException();
      for (var i = 0; i < sample.Length; ++i) {
        if (sample[i] != check[i])
          throw new InvalidOperationException();
      }
    }
  }

  internal static int MapState(int value) {
    switch (value) {
      case 18:
        return 6;
      case 22:
        return 12;
      case 24:
        return -18;
      default:
        return -1;
    }
  }
}
#pragma warning restore 1591
