/*
 * Holds a 32-byte key together with an RSA key pair and moves them between memory, text and files.
 * The text form is the Base64 key, a '|' and the RSA XML. ToString and SaveToFile write that form,
 * while Parse and LoadFromFile read it back, along with two legacy forms that carry only the
 * 32-byte key. ToPublicString puts the public-only XML in place of the stored XML. The static
 * helpers sign and verify MD5 hashes with PKCS#1 formatting. Most members catch every exception,
 * so failures show up as unchanged or regenerated fields, an empty array or false rather than as a
 * thrown error.
 */
namespace Licensing3
{
    using System.IO;

    using System;
    using System.Text;
    using System.Security.Cryptography;

    internal sealed class KeyStore
    {
        // this can be loaded/saved/converted to & from a string

        //--- Private Members
        private RSA rsa;
        /// <summary>
        /// Starts as an empty array, so the Base64 conversions in ToString and ToPublicString have
        /// a value even when no key was generated or loaded.
        /// </summary>
        private byte[] key = new byte[0];
        /// <summary>
        /// Holds the full RSA XML from ToXmlString(true) after generation, or the stored XML after
        /// loading; it keeps its initial value for a store built from an RSA object.
        /// </summary>
        private string keyXml = "";
        /// <summary>
        /// Set to true only by a raw 32-byte file or a 96-digit text; the generation paths, the
        /// Base64 path and the RSA constructor set it to false.
        /// </summary>
        private bool isLegacyFormat = false;

        public KeyStore()
        {
            // Generates a random 32-byte key and a new 1024-bit RSA pair; an exception is
            // discarded, leaving any fields that were assigned before it.
            try
            {
                RNGCryptoServiceProvider generator = new RNGCryptoServiceProvider();
                key = new byte[32];
                generator.GetBytes(key);
                rsa = new RSACryptoServiceProvider(1024);
                keyXml = rsa.ToXmlString(true);
                isLegacyFormat = false;
            }
            catch
            {
            }
        }

        public KeyStore(RSA rsa)
        {
            // The ArgumentNullException for a null argument is caught just below, so null is
            // accepted and the Rsa getter later supplies RSA.Create(). The key and keyXml fields
            // keep their initial values.
            try
            {
                if (rsa == null)
                {
                    throw new ArgumentNullException("rsa");
                }
                this.rsa = rsa;
                isLegacyFormat = false;
            }
            catch
            {
            }
        }

        internal void LoadFromFile(string path)
        {
            try
            {
                Stream stream;
                BinaryReader reader;

                // The file is opened twice: first as binary to detect the raw 32-byte form, then
                // as text for the Base64|XML form.
                stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                reader = new BinaryReader(stream);

                bool loaded = false;

                // A file of exactly 32 bytes is taken as the raw key, and the RSA fields are left
                // as they were.
                if (reader.BaseStream.Length == 32)
                {
                    Key = new byte[reader.BaseStream.Length];
                    // read as bytes
                    Key = reader.ReadBytes((int)reader.BaseStream.Length);

                    loaded = true;

                    isLegacyFormat = true;
                }
                // Both binary streams are closed before the text reader opens the same path again.
                reader.Close();
                stream.Close();


                if (!loaded)
                {
                    isLegacyFormat = false;
                    using (StreamReader textReader = new StreamReader(path))
                    {
                        // Only the first line is read. An empty file gives null here, so the Split
                        // throws and the catch leaves key and the RSA fields unchanged.
                        string line = textReader.ReadLine();
                        char[] separators = "|".ToCharArray();
                        string[] parts = line.Split(separators);

                        // Part 0 is the Base64 key and part 1 the RSA XML. Without a '|', parts[1]
                        // throws after key has already been replaced, so the new key is kept with
                        // the old RSA fields.
                        key = System.Convert.FromBase64String(parts[0]);
                        keyXml = parts[1];

                        rsa = new RSACryptoServiceProvider(1024);
                        rsa.FromXmlString(keyXml);

                        // When the stored XML is not exactly as long as a public-only export, it
                        // is replaced by a fresh export that includes the private parameters. If
                        // the loaded key has no private part, that export throws and the stored
                        // text is kept.
                        if (keyXml.Length != rsa.ToXmlString(false).Length)
                        {
                            keyXml = rsa.ToXmlString(true);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        internal void Parse(string text)
        {
            try
            {
                // Trimming a null text throws, and the outer catch then leaves the store
                // unchanged.
                text = text.Trim();

                // The trimmed length picks the form: empty generates new keys, 32 characters or 96
                // digits give only the 32-byte key, and anything else is read as Base64|XML. A
                // failure in any branch falls to the catch below.
                try
                {
                    // empty
                    if (text == string.Empty)
                    {
                        RNGCryptoServiceProvider generator = new RNGCryptoServiceProvider();
                        key = new byte[32];
                        generator.GetBytes(key);
                        rsa = new RSACryptoServiceProvider(1024);
                        keyXml = rsa.ToXmlString(true);
                        isLegacyFormat = false;

                    }
                    else if (text.Length == 32) // string version of key
                    {
                        key = new byte[32];

                        // Each character is cast to a byte, keeping its low 8 bits, so 'A' gives
                        // 65. The RSA fields and IsLegacyFormat keep their previous values.
                        for (int i = 0; i < 32; i++)
                        {
                            key[i] = (byte)(text.ToCharArray()[i]);
                        }
                    }
                    else if (text.Length == 96) // array of bytes
                    {
                        key = new byte[32];

                        // Characters i*3 to i*3+2 form one decimal value, so "007065..." gives
                        // key[0] = 7 and key[1] = 65. A group above 255, or one with non-digits,
                        // throws and leads to regeneration.
                        for (int i = 0; i < 32; i++)
                        {
                            key[i] = System.Convert.ToByte(text.Substring(i * 3, 3));
                        }

                        isLegacyFormat = true;
                    }
                    else // base64 string
                    {
                        isLegacyFormat = false;
                        char[] separators = "|".ToCharArray();
                        // This uses the same layout that LoadFromFile reads. A bare 44-character
                        // Base64 key has no '|', so it fails at parts[1] and ends in regeneration.
                        string[] parts = text.Split(separators);

                        key = System.Convert.FromBase64String(parts[0]);
                        keyXml = parts[1];

                        rsa = new RSACryptoServiceProvider(1024);
                        rsa.FromXmlString(keyXml);

                        if (keyXml.Length != rsa.ToXmlString(false).Length)
                        {
                            keyXml = rsa.ToXmlString(true);
                        }
                    }
                }
                catch
                {
                    // A failed parse replaces the key and the RSA pair with freshly generated ones
                    // instead of raising an error.
                    RNGCryptoServiceProvider fallbackGenerator = new RNGCryptoServiceProvider();
                    key = new byte[32];
                    fallbackGenerator.GetBytes(key);
                    rsa = new RSACryptoServiceProvider(1024);
                    keyXml = rsa.ToXmlString(true);
                    isLegacyFormat = false;
                }
            }
            catch
            {
            }
        }

        internal void SaveToFile(string path)
        {
            try
            {
                // Writes the same text as ToString and overwrites the file; LoadFromFile reads
                // this back, and any write error is discarded.
                using (StreamWriter writer = new StreamWriter(path))
                {
                    writer.Write(System.Convert.ToBase64String(key) + "|" + keyXml);
                }
            }
            catch
            {
            }
        }

        public override string ToString()
        {
            // There is no catch here, so setting Key to null makes Convert.ToBase64String throw.
            // The XML part carries private parameters whenever keyXml does.
            return System.Convert.ToBase64String(key) + "|" + keyXml;
        }

        public string ToPublicString()
        {
            // Goes through the Rsa property, which creates a key when none is set, and exports
            // only public parameters. On failure the result is just the Base64 key with no
            // separator.
            try
            {
                return (System.Convert.ToBase64String(key) + "|" + Rsa.ToXmlString(false));
            }
            catch
            {
                return (System.Convert.ToBase64String(key));
            }
        }

        // Properties - key

        public byte[] Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }

        // Properties - legacy format flag
        public bool IsLegacyFormat
        {
            get
            {
                return isLegacyFormat;
            }
            set
            {
                isLegacyFormat = value;
            }
        }

        // static: read file contents
        internal static byte[] ReadAllBytes(string path)
        {
            // Reads the file into an array sized to its length, or returns an empty array when
            // opening or reading throws, as for a missing file.
            try
            {
                byte[] data = null;
                FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);

                try
                {
                    data = new byte[stream.Length];
                    stream.Read(data, 0, data.Length);
                }
                finally
                {
                    stream.Close();
                }

                return data;
            }
            catch
            {
                byte[] empty = new byte[0];
                return empty;
            }
        }

        // Properties - rsa
        public RSA Rsa
        {
            get
            {
                try
                {
                    // Creates a default RSA object on first access when none was set, for instance
                    // after the RSA constructor received null; a failure here still returns null.
                    if (rsa == null)
                    {
                        rsa = RSA.Create();
                    }
                }
                catch
                {
                }
                return rsa;
            }
            set
            {
                rsa = value;
            }
        }

        internal static byte[] SignData(RSA signingKey, byte[] data)
        {
            try
            {
                // Hashes the data with MD5 and signs the hash with PKCS#1 v1.5 padding, which
                // needs the private key. Any failure, such as a key with only public parameters,
                // returns an empty array.
                HashAlgorithm hasher = HashAlgorithm.Create("MD5");
                hasher.Initialize();
                byte[] hash = hasher.ComputeHash(data);
                RSAPKCS1SignatureFormatter formatter = new RSAPKCS1SignatureFormatter(signingKey);
                formatter.SetHashAlgorithm("MD5");
                byte[] signature = formatter.CreateSignature(hash);

                return signature;
            }
            catch
            {
                byte[] empty = new byte[0];
                return empty;
            }
        }

        internal static bool VerifyData(RSA verifyingKey, byte[] data, byte[] signature)
        {
            try
            {
                // Recomputes the MD5 hash of data, so it must be the exact bytes that were passed
                // to SignData. A mismatch, or any exception such as a null signature, returns
                // false.
                HashAlgorithm hasher = HashAlgorithm.Create("MD5");
                hasher.Initialize();
                byte[] hash = hasher.ComputeHash(data);
                RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(verifyingKey);
                deformatter.SetHashAlgorithm("MD5");

                return deformatter.VerifySignature(hash, signature);
            }
            catch
            {
                return false;
            }
        }
    }
}
