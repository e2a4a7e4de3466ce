using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Text;

namespace Basics
{
  /// <summary>
  /// A dictionary-based profile organizing strings into named vectors, e.g. the properties of this host
  /// (the data of a host based license request) or the terms of a license.
  /// </summary>
  /// <remarks>
  /// <see cref="ProfileDerived"/> is the anonymized counterpart; it reads the field "dic" of this class.
  /// </remarks>
  public class Profile : ObjectBase, IRecurSerializable
  {
    /// <summary>
    /// The keys of the host properties a profile can collect.
    /// </summary>
    public static string[] KeysKnown { get { return new string[] { "MachineName", "UserDomainName", "UserName", "OSVersion", "ProcessorCount", "PhysicalAddress" }; } }
    /// <summary>
    /// Private backing for <see cref="Id"/>.
    /// </summary>
    private Guid Id_ = Guid.NewGuid();
    /// <summary>
    /// Primary contained dictionary.
    /// </summary>
    private Dictionary<string, string[]> dic = new Dictionary<string, string[]>();
    /// <summary>
    /// Standard constructor used by deserialization.
    /// </summary>
    private Profile() { }
    /// <summary>
    /// Creates a profile, with all properties of this host (<see cref="KeysKnown"/>) if collectHost is true, else empty.
    /// </summary>
    /// <param name="collectHost">True to collect the properties of this host.</param>
    public Profile(bool collectHost) : this(collectHost ? KeysKnown : new string[0]) { }
    /// <summary>
    /// Creates a profile with the properties of this host under the keys given; keys that are not known (<see cref="KeysKnown"/>) are left out.
    /// </summary>
    /// <param name="keys">The keys to collect.</param>
    public Profile(string[] keys)
    {
      foreach (string key in keys.RemoveDoublets())
      {
        string[] vals = HostValues(key);
        if (vals != null) dic.Add(key, vals);
      }
    }
    /// <summary>
    /// The values of a host property, null for a key that is not known.
    /// </summary>
    /// <param name="key">The key of the property.</param>
    /// <returns>The values.</returns>
    private static string[] HostValues(string key)
    {
      switch (key)
      {
        case "MachineName": return new string[] { Environment.MachineName };
        case "UserDomainName": return new string[] { Environment.UserDomainName };
        case "UserName": return new string[] { Environment.UserName };
        case "OSVersion": return new string[] { Environment.OSVersion.VersionString };
        case "ProcessorCount": return new string[] { Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture) };
        case "PhysicalAddress":
          try
          {
            List<string> macs = new List<string>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
              if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
              string mac = ni.GetPhysicalAddress().ToString();
              if (mac.Length > 0 && macs.IndexOf(mac) < 0) macs.Add(mac);
            }
            macs.Sort();
            return macs.ToArray();
          }
          catch { return new string[0]; }
        default: return null;
      }
    }
    /// <summary>
    /// Returns the set of all keys present in a variable number of profiles, empty for null.
    /// </summary>
    /// <param name="p">A variable number of profile objects.</param>
    /// <returns>The set union of all keys in the input profiles.</returns>
    public static string[] Keys(params Profile[] p)
    {
      List<string> keys = new List<string>();
      if (p != null) foreach (Profile px in p) if (px != null) foreach (string key in px.dic.Keys) if (keys.IndexOf(key) < 0) keys.Add(key);
      return keys.ToArray();
    }
    /// <summary>
    /// Reads a date of a profile value, written as yyyyMMdd or in a form DateTime parses.
    /// </summary>
    /// <param name="s">The date string.</param>
    /// <returns>The date.</returns>
    public static DateTime DateTimeFromString(string s)
    {
      DateTime dt;
      if (DateTime.TryParseExact(s.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return dt;
      return DateTime.Parse(s, CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// The unique identifier of this profile.
    /// </summary>
    public Guid Id { get { return Id_; } }
    /// <summary>
    /// The keys of this profile.
    /// </summary>
    public string[] KeysAvailable { get { return new List<string>(dic.Keys).ToArray(); } }
    /// <summary>
    /// The values under a key, null if the key is not present.
    /// </summary>
    /// <param name="key">The key.</param>
    public string[] this[string key] { get { string[] vals; return dic.TryGetValue(key, out vals) ? vals : null; } }
    /// <summary>
    /// Adds values under a key; values present already are kept.
    /// </summary>
    /// <param name="key">The profile key under which the value(s) will be added.</param>
    /// <param name="v">A variable number of values to add to the profile.</param>
    public void Add(string key, params string[] v)
    {
      string[] vals;
      if (dic.TryGetValue(key, out vals)) dic[key] = vals.Append(v);
      else dic.Add(key, v);
    }
    /// <summary>
    /// True if this profile has all values that the profile p has under the key.
    /// </summary>
    private bool Includes(Profile p, string key)
    {
      string[] vals = this[key], vals_p = p[key];
      if (vals == null) return false;
      foreach (string v in vals_p) if (vals.IndexOf(v) < 0) return false;
      return true;
    }
    /// <summary>
    /// The host property keys of the profile p (those of <see cref="KeysKnown"/>; other keys are terms, not properties).
    /// </summary>
    private static string[] KeysHost(Profile p) { return p.KeysAvailable.Filter(kx => KeysKnown.IndexOf(kx) >= 0); }
    /// <summary>
    /// True if this profile has every value of every host property of the profile p.
    /// </summary>
    /// <param name="p">The profile to be included, e.g. the profile of a license.</param>
    /// <returns>True if p is included, false if not or if p is null.</returns>
    public bool Includes(Profile p)
    {
      if (p == null) return false;
      foreach (string key in KeysHost(p)) if (!Includes(p, key)) return false;
      return true;
    }
    /// <summary>
    /// The host property keys of the profile p whose values this profile all has.
    /// </summary>
    public string[] KeysMatched(Profile p) { return KeysHost(p).Filter(kx => Includes(p, kx)); }
    /// <summary>
    /// The host property keys of the profile p whose values this profile does not all have.
    /// </summary>
    public string[] KeysUnmatched(Profile p) { return KeysHost(p).Filter(kx => !Includes(p, kx)); }
    /// <summary>
    /// The profile as text, one line per key: the key followed by its values, separated by semicolons.
    /// </summary>
    public string ToCsv()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("Id;" + Id_.ToString() + "\r\n");
      sb.Append("Origin;" + Origin + "\r\n");
      foreach (KeyValuePair<string, string[]> kv in dic) sb.Append(kv.Key + ";" + kv.Value.Concat(';') + "\r\n");
      return sb.ToString();
    }
    /// <summary>
    /// The bytes (UTF-8) of <see cref="ToCsv"/> as byte pattern ("0A-1B-..").
    /// </summary>
    public string ToCsvByteArray() { return BitConverter.ToString(Encoding.UTF8.GetBytes(ToCsv())); }
    /// <summary>
    /// Serializes the object data.
    /// </summary>
    /// <param name="prefix">A prefix for the name of the object to be serialized.</param>
    /// <param name="info">The serialization info.</param>
    /// <param name="StreamingContext">Unused reference context.</param>
    public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
    {
      prefix += "_";
      info.AddValue(prefix + 1.ToString(), KeysAvailable);
      info.AddValue(prefix + 2.ToString(), new List<string[]>(dic.Values).ToArray());
      info.AddValue(prefix + 3.ToString(), Id_.ToString());
      info.AddValue(prefix + 4.ToString(), Origin);
    }
    /// <summary>
    /// Deserializes the object data.
    /// </summary>
    /// <param name="prefix">A prefix for the name of the object to be deserialized.</param>
    /// <param name="info">The serialization info.</param>
    /// <param name="StreamingContext">Unused reference context.</param>
    public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
    {
      prefix += "_";
      dic = new Dictionary<string, string[]>();
      string[] keys = info.GetValue(prefix + 1.ToString(), typeof(string[])) as string[];
      string[][] vals = info.GetValue(prefix + 2.ToString(), typeof(string[][])) as string[][];
      if (keys.Length != vals.Length)
        throw new Exception("Profile.SetObjectData: Array size mismatch, keys.Length = " + keys.Length + ", vals.Length = " + vals.Length + ".");
      for (int i = 0; i < keys.Length; i++) dic.Add(keys[i], vals[i]);
      Id_ = new Guid(info.GetString(prefix + 3.ToString()));
      Origin = info.GetString(prefix + 4.ToString());
    }
    /// <summary>
    /// Converts the Profile's contents to a string containing its key count and keys.
    /// </summary>
    public override string ToString() { return base.ToString() + "." + dic.Keys.Count + " keys." + KeysAvailable.Concat('.'); }
  }
}
