using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace Basics
{
  /// <summary>
  /// A dictionary-based profile organizing strings into named vectors,
  /// with derived anonymity for use in public.
  /// </summary>
  /// <remarks>
  /// Maintains *anonymity* of profile data by deriving the values and the identifier.
  /// The Profile objects are created from original data, then the ProfileDerived objects
  /// are created from the Profile objects to hide the original values.
  /// </remarks>
  public sealed class ProfileDerived : System.ICloneable, IRecurSerializable
  {
    /// <summary>
    /// Private backing for <see cref="Id"/>.
    /// </summary>
    private string Id_;

    /// <summary>
    /// Derives a Base64 encoded string from a source string. 
    /// </summary>
    /// <param name="s">The input string.</param>
    /// <returns>A string that is derived from the input and is one-way derivable (i.e., anonymized).</returns>
    /// <remarks>
    /// Does NOT hide case, hide case (with, e.g., ToLower()) upstream, if necessary.
    /// </remarks>
    public static string ToDerived(string s)
    {
        System.Security.Cryptography.PasswordDeriveBytes pw = new System.Security.Cryptography.PasswordDeriveBytes(s, new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00 }); // placeholder salt
        // GetBytes(24) gives 24 bytes, and Base64 turns any 24 bytes into exactly 32 characters
        // with no padding, so every derived value has the same length whatever the input length. A
        // new PasswordDeriveBytes is built on each call with the same salt, so equal inputs always
        // give equal outputs. Includes(Profile) depends on that when it re-derives values to
        // compare.
        return System.Convert.ToBase64String(pw.GetBytes(24));
    }

    /// <summary>
    /// Derives a string based on a <see cref="ToDerived(string)" /> output and a key, which are exclusive-or'ed.
    /// </summary>
    /// <param name="s">An input string, e.g., result of a previous ToDerived(string) call.</param>
    /// <param name="key_string">A key string to be exclusive-or'ed with the input string.</param>
    /// <returns>The input string's exclusive-or'ed with the key string's.</returns>
    public static string ToDerived(string s, string key_string)
    {
      return (string)((chars)s ^ (chars)key_string);
    }
    /// <summary>
    /// Returns the set of all keys present in a variable number of <see cref="Profile"/> objects.
    /// </summary>
    /// <param name="p">A variable number of profile objects, e.g., Keys(profileA, profileB, profileC)</param>
    /// <returns>The set union of all keys in the input profiles.</returns>
    public static string[] Keys(params ProfileDerived[] p)
    { 
      if (p == null) return Profile.Keys((Profile[])null);
      if (p.Length == 0) return new string[] {};
      // Union in first-seen order with no duplicates: the first profile's keys seed it, and later
      // keys are appended only if absent. IndexOf is a linear scan, so the cost grows with the
      // square of the key count.
      ArrayList arr = new ArrayList(p[0].dic.Keys);
      string[] arr1;
      for (int i = 1; i < p.Length; i++)
      {
        // Every element of p must be non-null.
        arr1 = new ArrayList(p[i].dic.Keys).ToArray(typeof(string)) as string[];
        for (int j = 0; j < arr1.Length; j++)
        {
          if (arr.IndexOf(arr1[j]) < 0) arr.Add(arr1[j]);
        }
      }
      return arr.ToArray(typeof(string)) as string[];
    }
    /// <summary>
    /// Empty keys.
    /// </summary>
    /// <param name="none">return empty</param>
    /// <param name="p">profiles</param>
    /// <returns>An empty array if none is true; otherwise the set union of all keys in the profiles.</returns>
    private static string[] Keys(bool none, params ProfileDerived[] p)
    {
      if (none) return new string[] { };
      return Keys(p);
    }
    /// <summary>
    /// Primary contained dictionary.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string[]> dic = new System.Collections.Generic.Dictionary<string, string[]>();
    /// <summary>
    /// Create a new ProfileDerived from an <see cref="Id"/> string. If it is null, uses Guid.NewGuid().ToString() as a random one-time key.
    /// </summary>
    public ProfileDerived(string Id)
    {
      // A null Id gets a fresh Guid, so two profiles created with null never share an Id.
      if (Id == null) Id = System.Guid.NewGuid().ToString();
      this.Id_ = Id;
    }
    /// <summary>
    /// Create a new ProfileDerived from a <see cref="Profile"/> object.
    /// </summary>
    /// <param name="p">a <see cref="Profile"/> object.</param>
    public ProfileDerived(Profile p)
    {
      BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
      // Reads Profile's private "dic" field by name through reflection. If that field is renamed
      // or retyped in Profile, GetField or the cast yields null and this constructor throws.
      FieldInfo dic_ = typeof(Profile).GetField("dic", flags);
      System.Collections.Generic.Dictionary<string, string[]> dicfrom = dic_.GetValue(p) as System.Collections.Generic.Dictionary<string, string[]>;
      // Keys are copied unchanged and only the Id and the values are derived. Includes(Profile)
      // re-derives with this same one-argument ToDerived, so it matches values made by this
      // constructor.
      Id_ = ToDerived(p.Id.ToString()); // give this profile an anonymous key based on Id
      dic = new System.Collections.Generic.Dictionary<string, string[]>();
      string[] arr = new ArrayList(dicfrom.Keys).ToArray(typeof(string)) as string[];
      string[] vals, vals_der;
      for (int i = 0; i < arr.Length; i++)
      {
        dicfrom.TryGetValue(arr[i], out vals);
        vals_der = new string[vals.Length];
        for (int i_vals = 0; i_vals < vals_der.Length; i_vals++) vals_der[i_vals] = ToDerived(vals[i_vals]);
        dic.Add(arr[i], vals_der);
      }
    }
    /// <summary>
    /// Create a new ProfileDerived from a <see cref="Profile"/> object.
    /// </summary>
    /// <param name="p">a <see cref="Profile"/> object.</param>
    /// <param name="key_string">A key string combined with the identifier and the values.</param>
    public ProfileDerived(Profile p, string key_string)
    {
      BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
      FieldInfo dic_ = typeof(Profile).GetField("dic", flags);
      System.Collections.Generic.Dictionary<string, string[]> dicfrom = dic_.GetValue(p) as System.Collections.Generic.Dictionary<string, string[]>;
      // The keyed variant combines the raw Id and value strings with key_string directly, not the
      // output of ToDerived(string).
      Id_ = ToDerived(p.Id.ToString(), key_string); // give this profile an anonymous key based on Id and key_string
      dic = new System.Collections.Generic.Dictionary<string, string[]>();
      string[] arr = new ArrayList(dicfrom.Keys).ToArray(typeof(string)) as string[];
      string[] vals, vals_der;
      for (int i = 0; i < arr.Length; i++)
      {
        dicfrom.TryGetValue(arr[i], out vals);
        vals_der = new string[vals.Length];
        for (int i_vals = 0; i_vals < vals_der.Length; i_vals++) vals_der[i_vals] = ToDerived(vals[i_vals], key_string);
        dic.Add(arr[i], vals_der); 
      }
    }
    /// <summary>
    /// Create a new ProfileDerived from a <see cref="ProfileDerived"/> object.
    /// </summary>
    /// <param name="From">a <see cref="ProfileDerived"/> object.</param>
    public ProfileDerived(ProfileDerived From)
    {
      // The new dictionary has its own key/array pairs, but each string[] is the same instance as
      // in From. Add never writes into an existing array; it stores a new one, so later Add calls
      // on either profile do not show in the other.
      dic = new Dictionary<string, string[]>(From.dic);
      Id_ = From.Id_;
    }

    /// <summary>
    /// Serializes the object data for remoting.
    /// </summary>
    /// <param name="prefix">A prefix for the name of the object to be serialized.</param>
    /// <param name="info">The serialization info.</param>
    /// <param name="StreamingContext">Unused reference context.</param>
    public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
    {
      prefix += "_";
      // Keys go under suffix 1, values under 2 and the Id under 3, so prefix "pd" gives "pd_1",
      // "pd_2", "pd_3". Keys and Values of one unchanged Dictionary enumerate in matching order,
      // which keeps the two arrays paired by index.
      info.AddValue(prefix + 1.ToString(), new ArrayList(dic.Keys).ToArray(typeof(string)) as string[]);
      info.AddValue(prefix + 2.ToString(), new ArrayList(dic.Values).ToArray(typeof(string[])) as string[][]); // convert the values to a string[][]
      info.AddValue(prefix + 3.ToString(), this.Id_);
    }
    /// <summary>
    /// Deserializes the object data for remoting.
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
      // Checks that the pairing holds before any entry is added. A stream with a repeated key
      // still throws in dic.Add below.
      if (keys.Length != vals.Length)
      {
        throw new Exception("ProfileDerived.SetObjectData: Array size mismatch, keys.Length = " + keys.Length + ", vals.Length = " + vals.Length + ".");
      }
      for (int i = 0; i < keys.Length; i++) dic.Add(keys[i], vals[i]);
      this.Id_ = info.GetString(prefix + 3.ToString());
    }

    /// <summary>
    /// The <see cref="Profile"/>'s derived unique identifier.
    /// </summary>
    public string Id { get { return Id_; } }

    /// <summary>
    /// Determines if the values stored under a key include a value.
    /// </summary>
    /// <param name="key">The dimension key.</param>
    /// <param name="val">The derived value.</param>
    /// <returns>true if profile "includes" (key:val)</returns>
    private bool Includes(string key, string val)
    {
      string[] vals;
      if (!dic.TryGetValue(key, out vals)) return false;
      // string.CompareTo is a culture-sensitive comparison, not an ordinal one.
      for (int i = 0; i < vals.Length; i++) { if (vals[i].CompareTo(val) == 0) return true; }
      return false;
    }
    /// <summary>
    /// Determines if this profile includes all derived values of a <see cref="Profile"/>.
    /// </summary>
    /// <param name="p">A <see cref="Profile"/> with same dimension keys as class dictionary "dic".</param>
    /// <returns>True if every derived value of the supplied Profile is contained in this class' dictionary; false otherwise.</returns>
    public bool Includes(Profile p)
    {
      BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
      FieldInfo dic_ = typeof(Profile).GetField("dic", flags);
      System.Collections.Generic.Dictionary<string, string[]> dicfrom = dic_.GetValue(p) as System.Collections.Generic.Dictionary<string, string[]>;
      string[] arr = new ArrayList(dicfrom.Keys).ToArray(typeof(string)) as string[];
      string[] vals;
      for (int i = 0; i < arr.Length; i++)
      {
        if (!dicfrom.TryGetValue(arr[i], out vals)) return false;
        // Each raw value is derived before lookup because this profile stores only derived values.
        // A Profile with no keys gives true.
        for (int i_vals = 0; i_vals < vals.Length; i_vals++) { if (!this.Includes(arr[i], ToDerived(vals[i_vals]))) return false; }
      }
      return true;
    }
    /// <summary>
    /// Determines if this profile includes all values of another <see cref="ProfileDerived"/>.
    /// </summary>
    /// <param name="pd">A <see cref="ProfileDerived"/> object with same dimension keys as class dictionary "dic".</param>
    /// <returns>True if every value of the supplied ProfileDerived is contained in this class' dictionary; false otherwise.</returns>
    public bool Includes(ProfileDerived pd)
    {
      string[] arr = new ArrayList(pd.dic.Keys).ToArray(typeof(string)) as string[];
      string[] vals;
      for (int i = 0; i < arr.Length; i++)
      {
        if (!pd.dic.TryGetValue(arr[i], out vals)) return false;
        // Values of pd are already derived and are compared as stored. An empty pd gives true.
        for (int i_vals = 0; i_vals < vals.Length; i_vals++) { if (!this.Includes(arr[i], vals[i_vals])) return false; }
      }
      return true;
    }

    /// <summary>
    /// Convenience method to add items to a profile dictionary with common keys.
    /// </summary>
    /// <param name="key">The profile key under which the value(s) will be added.</param>
    /// <param name="val">A variable number of values to add to the profile.</param>
    public void Add(string key, params string[] val)
    {
      string[] vals;
      // Arrays have fixed length, so the existing array is replaced by a longer one rather than
      // grown. In the else branch the caller's own array is stored, and no values stores an empty
      // array.
      if (dic.TryGetValue(key, out vals))
      {
        ArrayList arr = new ArrayList(vals);
        arr.AddRange(val);
        dic.Remove(key);
        dic.Add(key, arr.ToArray(typeof(string)) as string[]);
      }
      else dic.Add(key, val);
    }
    /// <summary>
    /// Makes a copy of the profile.
    /// </summary>
    public object Clone()
    {
      return new ProfileDerived(this);
    }
    /// <summary>
    /// Converts the Profile's contents to a string containing its key count and keys.
    /// </summary>
    public override string ToString()
    {
      // Lists the key count and keys only, never the Id or values.
      string str = base.ToString() + "." + dic.Keys.Count + " keys";
      string[] arr = new ArrayList(dic.Keys).ToArray(typeof(string)) as string[];
      for (int i = 0; i < arr.Length; i++)
      {
        str += "." + arr[i];
      }
      return str;
    }
  }
}
