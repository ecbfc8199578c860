using System;
using System.Collections.Generic;
using System.IO;

using Core.Utils;

namespace Core.BL.Managers
{
    /// <summary>
    /// All Map access and file I/O share lockObj, so reads, puts and commits from different threads
    /// are serialised.
    /// </summary>
    public class LocalSettings
    {
        private string path;
        private static bool EnableCyrpting = true;
        private Object lockObj = new Object();
        private const string PassPhrase = "PASS_PHRASE_PLACEHOLDER";
        private const string SaltValue = "SALT_PLACEHOLDER";
        private const string HashAlgorithm = "HASH_KEY_PLACEHOLDER";

        Dictionary<string, object> Map = new Dictionary<string, object>();

        /// <summary>
        ///     Restores a Map from the JSON file in {path}
        /// </summary>
        /// <param name="path">path for feature using</param>
        /// <returns>true - if the file in {path} wasn't found or succeeded to restore the Map
        ///             false - if reading or restoring the Map failed
        /// </returns>
        public bool Initialize(string path, bool EnableCrypting = true)
        {
            lock (lockObj)
            {
                try
                {
                    this.path = path;
                    // The flag is static, so the last Initialize call sets encryption for every
                    // instance, and Commit on any instance writes with that setting.
                    EnableCyrpting = EnableCrypting;
                    if (File.Exists(path))
                    {
                        string temporary = null;
                        using (StreamReader sr = new StreamReader(path))
                        {
                            if (EnableCrypting)
                            {
                                string readLine = sr.ReadLine();
                                DataCipher cipher = new DataCipher(HashAlgorithm, SaltValue, PassPhrase);
                                temporary = cipher.Decrypt(readLine);
                            }
                            else
                            {
                                temporary = sr.ReadLine();
                            }
                            // Only the first line of the file is read, matching Commit, which
                            // writes the whole map as one line; an empty file or a result that is
                            // not a JSON object throws and Initialize returns false with the old
                            // Map kept.
                            Map = (Dictionary<string, object>)fastJSON.JSON.Parse(temporary);
                        }
                    }
                    // A missing file is not an error: Map stays as it was, empty for a new
                    // instance, and the first Commit creates the file.
                    return true;
                }
                catch (Exception)
                {
                    // Any read, decrypt or parse failure lands here; path and the encryption flag
                    // have already been set, so a later Commit overwrites the unreadable file.
                    return false;
                }
            }
        }

        /// <summary>
        /// Writes the whole Map to path, replacing the file's contents; Initialize must run first
        /// so path is set, otherwise the write throws and false is returned.
        /// </summary>
        public bool Commit()
        {
            lock (lockObj)
            {
                try
                {
                    string result;
                    if (EnableCyrpting)
                    {
                        DataCipher cipher = new DataCipher(HashAlgorithm, SaltValue, PassPhrase);
                        result = cipher.Encrypt(fastJSON.JSON.ToJSON(Map));
                    }
                    else
                    {
                        result = fastJSON.JSON.ToJSON(Map);
                    }
                    // StreamWriter truncates the file, so a failure after opening can leave it
                    // empty or partial.
                    using (StreamWriter sw = new StreamWriter(path))
                    {
                        sw.WriteLine(result);
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// returns value from Map 
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="defaultValue">if Map does'n contain key then returns defaultValue</param>
        /// <returns>Returns string</returns>
        public string GetString(string key, string defaultValue)
        {
            // A stored null, or a null default, comes back as an empty string from
            // Convert.ToString.
            return Convert.ToString(GetValue(key, defaultValue));
        }

        /// <summary>
        /// returns value from Map 
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="defaultValue">if Map does'n contain key then returns defaultValue</param>
        /// <returns>Returns List<string></returns>
        public List<string> GetStringList(string key, List<string> defaultValue)
        {
            lock (lockObj)
            {
                try
                {
                    List<string> list = new List<string>();
                    // Cast needs the stored value to be a List<object>, which PutStringList stores
                    // and the JSON parse yields for arrays; the caller's List<string> default
                    // fails the cast, so a missing key falls to the catch and still returns
                    // defaultValue.
                    foreach (object value in (List<object>)GetValue(key, defaultValue))
                    {
                        list.Add(Convert.ToString(value));
                    }
                    return list;
                }
                catch (Exception)
                {
                    return defaultValue;
                }

            }
        }

        /// <summary>
        /// returns value from Map converted to Long
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="defaultValue">if returns defaultValue</param>
        /// <returns>Converted to Long</returns>
        /// 
        public long GetLong(string key, long defaultValue)
        {
            // Cast boxes the default as Int64 so a missing key gives the same boxed type as a
            // stored whole number; Convert.ToInt64 then accepts either.
            return Convert.ToInt64(GetValue(key, (Int64)defaultValue));
        }

        /// <summary>
        /// returns value from Map converted to Bool
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="defaultValue">if returns defaultValue</param>
        /// <returns>Converted to Bool</returns>
        public bool GetBool(string key, bool defaultValue)
        {
            return Convert.ToBoolean(GetValue(key, defaultValue));
        }

        /// <summary>
        /// returns value from Map converted to Decimal
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="defaultValue">if returns defaultValue</param>
        /// <returns>Converted to Decimal</returns>
        public decimal GetDecimal(string key, decimal defaultValue)
        {
            return Convert.ToDecimal(GetValue(key, defaultValue));
        }

        /// <summary>
        /// returns value from Map converted to Double
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="defaultValue">if returns defaultValue</param>
        /// <returns>Converted to Double</returns>
        public double GetDouble(string key, double defaultValue)
        {
            // Stored numbers convert with Convert's rules; a stored string that is not a number
            // throws FormatException to the caller, since only GetValue catches.
            return Convert.ToDouble(GetValue(key, defaultValue));
        }

        /// <summary>
        /// return Any type value
        /// it can to cause bugs, must to use one of getXXXX with type of defaultValue
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="defaultValue">if returns defaultValue</param>
        /// <returns>any type value</returns>
        public object GetValue(string key, object defaultValue)
        {
            lock (lockObj)
            {
                try
                {
                    // A null key makes ContainsKey throw, which the catch turns into defaultValue.
                    if (!Map.ContainsKey(key))
                        return defaultValue;
                    return Map[key];
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// putting list in LocalSettings as a list of objects.
        /// if key already packed - value will be overwritten
        /// </summary>
        /// <param name="key"></param>
        /// <param name="keyValue"></param>
        /// <returns>link to this Core.BL.Managers.LocalSettings</returns>
        public Core.BL.Managers.LocalSettings PutStringList(string key, ICollection<string> keyValue)
        {
            lock (lockObj)
            {
                List<object> converted = new List<object>();
                // Copies the items into a new list, so later changes to the caller's collection do
                // not reach Map.
                converted.AddRange(keyValue);
                Map[key] = converted;
                return this;
            }
        }

        /// <summary>
        /// putting value in LocalSettings.
        /// if key already packed - value will be overwritten
        /// </summary>
        /// <param name="key"></param>
        /// <param name="keyValue"></param>
        /// <returns>link to this Core.BL.Managers.LocalSettings</returns>
        /// 
        public Core.BL.Managers.LocalSettings PutValue(string key, object keyValue)
        {
            lock (lockObj)
            {
                // Changes stay in memory until Commit is called.
                Map[key] = keyValue;
                return this;
            }
        }
    }
}
