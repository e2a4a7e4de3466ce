/*
 * Picks one license grant per process in the static constructor and serves every later license
 * request from it. The grant is searched for first in the entry assembly, then in a .dll beside it
 * named after the entry assembly or after LicFileName, then in each location listed by the
 * BaseLicenseLocation environment variable. Any source must carry this assembly's public key. A
 * date stamp kept in a .lic file next to the entry assembly is checked afterwards and can drop the
 * grant. With no grant, the collected messages go to BaseLicenseGrant.Log, and GetLicense and the
 * instance constructor refuse.
 */
namespace Basics {
 using System;
 using System.Collections;
 using System.ComponentModel;
 using System.IO;
 using System.Reflection;
 using System.Security.Cryptography;
 using Microsoft.Win32;
 
 public sealed class BaseLicenseProvider: LicenseProvider {
  public const string EnvironmentVariable = "BaseLicenseLocation";
  public const string LicFileName = "BaseLicenseGrant";
  public const string LicLogFileName = "BaseLicenseGrant.Log";
  /// <summary>
  /// Set by LoadLicense from the grant type's DisplayNameAttribute; it stays empty when the grant
  /// comes from the entry assembly.
  /// </summary>
  public static string LicOwnerDescription = string.Empty;
  /// <summary>
  /// Assigned only in the static constructor; null makes GetLicense deny and the instance
  /// constructor accept only callers signed like this assembly or like the assembly defining int.
  /// </summary>
  private static readonly IBaseLicenseGrant LicGrant;
  private static long InstanceCounter = 0;
  /// <summary>
  /// Derives a 192-bit key from s, salted with this assembly's public key, and keeps the first 16
  /// bytes as a Guid, so equal input under the same signing key always gives the same Guid.
  /// </summary>
  public static Guid ToHash(string s) {
   PasswordDeriveBytes pdb = new PasswordDeriveBytes(s, Assembly.GetExecutingAssembly().GetName().GetPublicKey());
   // A public key shorter than 14 bytes maps every input to Guid.Empty.
   if (pdb.Salt.LengthSafe() < 14) return Guid.Empty;
   // The eight IV bytes are taken from fixed salt positions; reordering them changes every hash,
   // including the one the instance constructor compares with the grant's license key.
   byte[] btmp = pdb.CryptDeriveKey("TripleDES", "SHA1", 192, new byte[] { pdb.Salt[11], pdb.Salt[2], pdb.Salt[14], pdb.Salt[7], pdb.Salt[13], pdb.Salt[5], pdb.Salt[10], pdb.Salt[6] });
   byte[] ba;
   Guid guid = Guid.Empty;
   ba = guid.ToByteArray();
   for (int i = 0; i < ba.Length; i++) ba[i] = btmp[i];
   return new Guid(ba);
  }
  /// <summary>
  /// The incoming value is replaced at once by the entry assembly's path with extension .lic. A
  /// stored stamp later than today writes long.MaxValue and fails, and that stamp then fails every
  /// later call. An earlier stamp is replaced by today and passes. A missing file passes without
  /// creating it.
  /// </summary>
  private static bool IsWinHash(string s) {
   s = Path.ChangeExtension(new Uri(Assembly.GetEntryAssembly().CodeBase).AbsoluteOrFilePath(), "lic");
   // Packed as year*10000+month*100+day, so a later day always compares greater.
   long tn = DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;
   long tt = long.MaxValue;
   if (File.Exists(s)) {
    RecurSerializable.DeserializeFlatFromFile(s,
     delegate(string prefix, ISerializationInfo info, IStreamingContext context) {
      tt = info.GetInt64(prefix);
     },
     new Guid[] { Guid.Empty }
     );
    // Also taken when the delegate never ran, because tt is still long.MaxValue.
    if (tt > tn) {
     RecurSerializable.SerializeFlatToFile(s,
      delegate(string prefix, ISerializationInfo info, IStreamingContext context) {
       info.AddValue(prefix, long.MaxValue);
      },
      Guid.Empty
      );
     return false;
    }
   }
   if (tt < tn) {
    try {
     RecurSerializable.SerializeFlatToFile(s,
      delegate(string prefix, ISerializationInfo info, IStreamingContext context) {
       info.AddValue(prefix, tn);
      },
      Guid.Empty
     );
    } catch { }
   }
   return true;
  }
  /// <summary>
  /// Registry variant under the classes root. The value name is a hash of machine name plus entry
  /// assembly name, and the value holds long.MaxValue minus the last day seen. An unparsable value
  /// leaves tt at zero, which TryParse sets on failure, so it counts as an earlier day.
  /// </summary>
  private static bool IsWinHash_(string sk) {
   RegistryKey rk = Registry.ClassesRoot;
   string[] sa = rk.GetSubKeyNames();
   for (int i = 0; i<sa.Length; i++) {
    if (sk == sa[i]) {
     rk = rk.OpenSubKey(sk, true);
     string sn = ToHash(Environment.MachineName + Assembly.GetEntryAssembly().FullName).ToString();
     string[] sb = rk.GetValueNames();
     long tn = DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;
     long tt = long.MaxValue;
     for (int j = 0; j<sb.Length; j++) {
      if (sn == sb[j]) {
       if (long.TryParse(rk.GetValue(sn) as string, out tt)) {
        // long.MaxValue marks a permanent lock.
        if (tt == long.MaxValue) return false;
        tt = long.MaxValue - tt;
       }
       if (tt <= tn) {
        rk.SetValue(sn, long.MaxValue - tn);
        return true;
       } else {
        rk.SetValue(sn, long.MaxValue.ToString());
        return false;
       }
      }
     }
     // Reached only when no value matched, so tt is still long.MaxValue and today's stamp is
     // written.
     if (tn != tt) rk.SetValue(sn, long.MaxValue - tn);
     return true;
    }
   }
   // Missing subkey: it is created and the check passes.
   rk.CreateSubKey(sk);
   return true;
  }
  /// <summary>
  /// With no grant loaded, LicGrant is null and this access throws NullReferenceException.
  /// </summary>
  public static string[] EnabledModules { get { return LicGrant.EnabledModules; } }
  /// <summary>
  /// Byte-wise lexicographic comparison. Null gives -2 and a length mismatch -3, so only 0 means
  /// equal, and callers test != 0.
  /// </summary>
  private static int Compare(byte[] b1, byte[] b2) {
   if (b1 == null || b2 == null) return -2;
   if (b1.Length != b2.Length) return -3;
   for (int i = 0; i<b1.Length; i++) {
    if (b1[i] > b2[i]) return 1;
    if (b1[i] < b2[i]) return -1;
   }
   return 0; 
  }
  private static IBaseLicenseGrant LoadLicense(string LicFileName, ExceptionCollector ec) {
   // Any extension becomes .dll, so ".../App" is loaded as ".../App.dll".
   LicFileName = Path.ChangeExtension(Path.GetFullPath(LicFileName), "dll");
   if (File.Exists(LicFileName)) {
    Assembly ac = null;
    try {
     ac = Assembly.LoadFrom(LicFileName);
     if (ac != (Assembly)null) {
      byte[] ns = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
      // Rejects assemblies whose public key differs from this assembly's.
      if (Compare(ns, ac.GetName().GetPublicKey()) != 0) { ec.ExceptionRequest("BaseLicenseProvider.LoadLicense: Unauthorized origin of assembly "+ac.FullName+" loaded from "+LicFileName+"."); return null; }
      Type[] ta = ac.GetExportedTypes();
      ArrayList al = new ArrayList();
      for (int i = 0; i<ta.Length; i++) {
       // Takes the first exported class that implements the interface and constructs. If a
       // constructor throws, the error is recorded and the next type is tried.
       if (typeof(IBaseLicenseGrant).IsAssignableFrom(ta[i]) && ta[i].IsClass) {
        try {
         IBaseLicenseGrant ibc = Activator.CreateInstance(ta[i]) as IBaseLicenseGrant;
         al.Add(ibc);
         break;
        } catch (Exception e) { ec.ExceptionRequest("BaseLicenseProvider.LoadLicense: Exception instantiating type '"+ta[i]+"' from assembly "+ac.FullName+".", e); }
       }
      }
      if (al.Count == 1) {
       // The first DisplayNameAttribute on the grant type supplies LicOwnerDescription.
       object[] oa = al[0].GetType().GetCustomAttributes(typeof(DisplayNameAttribute), false);
       if (oa.Length>0) {
        for (int i = 0; i<oa.Length; i++) {
         if (oa[i] is DisplayNameAttribute) {
          LicOwnerDescription = (oa[i] as DisplayNameAttribute).DisplayName;
          break;
         }
        }
       }
       return al[0] as IBaseLicenseGrant;
      }
      if (al.Count == 0) { ec.ExceptionRequest("BaseLicenseProvider.LoadLicense: Unable to retrieve license object from assembly "+ac.FullName+"."); return null; }
      ec.ExceptionRequest("BaseLicenseProvider.LoadLicense: "+al.Count+" license objects retrieved from assembly "+ac.FullName+", selector not available."); return null;
     }
     ec.ExceptionRequest("BaseLicenseProvider.LoadLicense: File not found, file name = "+LicFileName+"."); return null;
    } catch (Exception e) { ec.ExceptionRequest("BaseLicenseProvider.LoadLicense: Exception loading license from file "+LicFileName+".", e); return null; }
   } else { ec.ExceptionRequest("BaseLicenseProvider.LoadLicense: File not found, file name = "+LicFileName+"."); return null; }
  }
  /// <summary>
  /// Allowed only when the entry assembly has this assembly's public key. Returns the first
  /// exported grant class that constructs.
  /// </summary>
  private static IBaseLicenseGrant GetInternalLicense(ExceptionCollector ec) {
   Assembly a = Assembly.GetEntryAssembly();
   if (Compare(Assembly.GetExecutingAssembly().GetName().GetPublicKey(), a.GetName().GetPublicKey()) != 0) {
    ec.ExceptionRequest("BaseLicenseProvider.GetInternalLicense: Use of internal licensing not authorized."); return null;
   }
   Type[] ta = a.GetExportedTypes();
   for (int i = 0; i<ta.Length; i++) {
    if (typeof(IBaseLicenseGrant).IsAssignableFrom(ta[i]) && ta[i].IsClass) {
     try {
      return Activator.CreateInstance(ta[i]) as IBaseLicenseGrant;
     } catch (Exception e) { ec.ExceptionRequest("BaseLicenseProvider.GetInternalLicense: Exception instantiating type '"+ta[i]+"' from assembly "+a.FullName+".", e); }
    }
   }
   ec.ExceptionRequest("Internal license not available."); return null;
  }
  static BaseLicenseProvider() {
   ExceptionCollector ec = new ExceptionCollector();
   try {
    string EntryAssemblyRunPath = Path.GetDirectoryName(new Uri(Assembly.GetEntryAssembly().CodeBase).AbsoluteOrFilePath());
    string EntryAssemblyName = Assembly.GetEntryAssembly().GetName().Name;
    // Order matters: the first source that yields a grant wins, and each failed attempt adds a
    // message to ec for the log.
    LicGrant = GetInternalLicense(ec);
    if (LicGrant == null) LicGrant = LoadLicense(Path.Combine(EntryAssemblyRunPath, EntryAssemblyName), ec);
    if (LicGrant == null) LicGrant = LoadLicense(Path.Combine(EntryAssemblyRunPath, LicFileName), ec);
    if (LicGrant == null) {
     string LicPath = Basics.EnvironmentVariable.Get(BaseLicenseProvider.EnvironmentVariable);
     string[] sa = Basics.EnvironmentVariable.Value2Locations(LicPath);
     // Each location is tried with the entry assembly name first, then with LicFileName.
     for (int i = 0; i<sa.Length; i++) {
      LicGrant = LoadLicense(Path.Combine(sa[i], EntryAssemblyName), ec);
      if (LicGrant != null) { break; }
      LicGrant = LoadLicense(Path.Combine(sa[i], LicFileName), ec);
      if (LicGrant != null) { break; }
     }
    }
    // Runs whether or not a grant was found; failing it discards any grant.
    if (!IsWinHash("T-" + ToHash(Assembly.GetEntryAssembly().GetName().Version.ToString()).ToString())) {
     ec.ExceptionRequest("License expiration exception.");
     LicGrant = null;
    }
    if (LicGrant != null) {
     // Earlier failure messages are dropped once a grant exists.
     ec.Exceptions_Reset();
     ec.ExceptionRequest("License loaded from "+LicGrant.GetType().Assembly.CodeBase);
    }
   } catch (Exception e) { ec.ExceptionRequest("Type initializer exception.", e); }

   if (LicGrant == null) {
    // Relative path, so the log lands in the current directory and replaces any earlier log.
    StreamWriter sw = new StreamWriter(LicLogFileName);
    DateTime dt = DateTime.Now;
    sw.WriteLine("Calling assembly: \n"+Assembly.GetCallingAssembly().FullName+" @ "+dt.ToLongDateString()+" - "+dt.ToLongTimeString());
    if (LicGrant == null)
     sw.WriteLine("License assembly not loaded.");
    else
     sw.WriteLine("License assembly loaded.");
    sw.WriteLine(ec.Exceptions.ToString("\n---> # "));
    sw.Close();
   }
  }
  public BaseLicenseProvider() {
   InstanceCounter++;
   // The caller must share this assembly's public key token or that of the assembly defining int.
   // Otherwise the hash of the entry assembly's token text must equal the grant's license key.
   byte[] ns = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
   byte[] nc = Assembly.GetCallingAssembly().GetName().GetPublicKeyToken();
   string s1 = ToHash(Assembly.GetEntryAssembly().GetName().FullName.Split(new string[] { "PublicKeyToken="}, StringSplitOptions.None)[1]).ToString();
   // Without a grant, the comparison is against a fresh random Guid, so only the token checks can
   // pass.
   string s2 = Guid.NewGuid().ToString();
   if (LicGrant != null) {
    if (Compare(LicGrant.GetType().Assembly.GetName().GetPublicKeyToken(), ns) != 0)
     throw new Exception("BaseLicenseProvider.ctor: License exception, verify "+LicGrant.GetType().FullName+" origin.");
    // The license key comes from the grant's answer for the nested Developer type; any answer that
    // is not a BaseLicense gives an empty key.
    BaseLicense bl = LicGrant.GetGrant(new LicenseContext(), typeof(Developer), new Developer()) as BaseLicense;
    s2 = (bl != null ? bl.LicenseKey : "");
   }
   if (Compare(nc, ns) != 0 && Compare(nc, typeof(int).Assembly.GetName().GetPublicKeyToken()) != 0 && s1.CompareTo(s2) != 0)
    throw new Exception("BaseLicenseProvider.ctor: License exception, unauthorized instantiation through '"+Assembly.GetCallingAssembly().GetName().FullName+"'.");
  }
  /// <summary>
  /// With allowExceptions, each refusal throws LicenseException; otherwise it returns null.
  /// </summary>
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
   if (LicGrant == null) {
    if (allowExceptions) throw new LicenseException(type, instance, "No license loaded, see BaseLicenseGrant.Log for details.");
    return null;
   }
   // Rechecks that the grant's assembly shares this assembly's public key token before delegating.
   if (Compare(LicGrant.GetType().Assembly.GetName().GetPublicKeyToken(), typeof(BaseLicenseProvider).Assembly.GetName().GetPublicKeyToken()) != 0) {
    if (allowExceptions) throw new LicenseException(type, instance, "Verify "+LicGrant.GetType().FullName+".");
    return null;
   }
   License l = LicGrant.GetGrant(context, type, instance);
   if (l != null) return l;
   if (allowExceptions) throw new LicenseException(type, instance);
   return null;
  }
  public sealed class Developer {
  }
 }
}
