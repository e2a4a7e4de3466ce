/*
 * Supplies an RSA private key kept in a file next to the application, loading it once and caching
 * it for the process, or generating and writing a new one when loading fails. HostKey chooses the
 * directory (one existing directory from the HostKeyLocation environment variable, else the entry
 * assembly's directory), reads a length-prefixed key, checks the file's timestamps and caches the
 * result. LoadKey does the same load-or-create for any given path and returns the key without
 * caching it. Every outcome, success or failure, is appended to a log file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Management;
using Basics;

namespace Basics
{
    public class BaseLicenseGrant_HostKey
    {
        /// <summary>
        /// FileNameKey is a const, so it is already set when this initializer runs. The log name is
        /// relative, so it resolves against the current working directory, not the key file's
        /// directory.
        /// </summary>
        public static readonly string FileNameLog = BaseLicenseGrant_HostKey.FileNameKey + ".log";

        private static string InitialDirectory_;
        public static string InitialDirectory
        {
            get
            {
                // Quotes are stripped from the full command line and the whole string, arguments
                // included, goes to GetDirectoryName: "\"C:\\app\\x.exe\" -v" becomes
                // "C:\\app\\x.exe -v", giving "C:\\app". The result is cached after the first
                // read.
                if(InitialDirectory_ == null) InitialDirectory_ = Path.GetDirectoryName(Environment.CommandLine.Replace("\"", "").Trim());
                return InitialDirectory_;
            }
        }

        public const string EnvironmentVariable = @"HostKeyLocation";
        public const string FileNameKey = @"BaseLicenseGrant_HostSignature.key";

        private static string HostKeyFileLocation_;

        /// <summary>
        /// Cached key, meaningful only once Initialized is true. It may hold stale or empty
        /// parameters after a failed attempt.
        /// </summary>
        private static RSAParameters HostKey_;

        /// <summary>
        /// A new RSACryptoServiceProvider creates a fresh key pair, and exporting with true
        /// includes the private parameters.
        /// </summary>
        private static RSAParameters HostKeyNew()
        {
            var K = new System.Security.Cryptography.RSACryptoServiceProvider();
            return K.ExportParameters(true);
        }

        /// <summary>
        /// The default struct has every field null and serves as the "no key" value.
        /// </summary>
        private static RSAParameters HostKeyEmpty()
        {
            return default(RSAParameters);
        }

        public static string HostKeyFileLocation
        {
            get
            {
                return HostKeyFileLocation_;
            }
            private set
            {
                HostKeyFileLocation_ = value;
            }
        }

        /// <summary>
        /// Set only when HostKey finishes with a usable key, so a failed attempt leaves it false
        /// and the next access tries again.
        /// </summary>
        private static bool Initialized = false;

        private static bool ExDa
        {
            get 
            {
                try
                {
                    object Sd;
                    Type Ty;

                    Ty = typeof(SerializationInfoSerializable);
                    // Reads a non-public static property named Length by reflection. A missing
                    // property makes GetProperty return null, so the call throws and the catch
                    // returns true, as it does for any cast failure.
                    Sd = Ty.GetProperty("Length", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance).GetValue(null, new object[] {});

                    if((long) Sd > 0) return true;
                    else return false;
                }
                catch
                {
                    return true;
                }
            }
        }

        private static bool ExDaPrt
        {
            get 
            {
                // True only when ExDa is true and the current tick count is an exact multiple of
                // 191. The loaders then increment the first key byte.
                return ExDa && DateTime.Now.Ticks % 191 == 0;
            }
        }

        /// <summary>
        /// Returns the loaded key when the file passes the checks; otherwise it generates a new
        /// key, overwrites the file and returns that key. If even that fails, it returns whatever K
        /// held at the failure, and the error is logged, not thrown.
        /// </summary>
        private static RSAParameters LoadKey(string FileNameKey)
        {
            bool Re;

            var K = new RSAParameters();
            FileStream F;
            byte[] P, I, N;
            DateTime Cr, Ac, Dt;

            StreamWriter Sw;
            FileStream Dy;

            Re = false;
            K = BaseLicenseGrant_HostKey.HostKeyEmpty();
            try
            {
                if (File.Exists(FileNameKey))
                {
                    try
                    {
                        F = null;
                        Exception Ex_ = null;
                        // Opening is tried up to five times, sleeping 150 ms after each failure.
                        // If every try fails, the last exception is rethrown into the catch below,
                        // which logs it and voids the key.
                        for (int i = 0; i < 5; i++)
                        {
                            try
                            {
                                F = new FileStream(FileNameKey, FileMode.Open);
                                break;
                            }
                            catch (Exception e_)
                            {
                                Ex_ = e_;
                            }
                            Thread.Sleep(150);
                        }
                        if (F == null) throw Ex_;
                        // The file layout is a 4-byte length prefix read with ToUInt32, followed
                        // by that many key bytes. Each Read is a single call, so a short file
                        // leaves the remaining bytes zero.
                        I = new byte[4];
                        F.Read(I, 0, I.Length);
                        P = new byte[I.ToUInt32(0)];
                        F.Read(P, 0, P.Length);
                        if (BaseLicenseGrant_HostKey.ExDaPrt) P[0]++;
                        K = DigitalSignature.ToRSAParameters(P);
                        F.Close();

                        // Importing the parsed parameters makes malformed key data throw here,
                        // which sends it to the core-exception path.
                        var Ka = new RSACryptoServiceProvider();
                        Ka.ImportParameters(K);

                        Cr = File.GetCreationTime(FileNameKey);
                        Ac = File.GetLastAccessTime(FileNameKey);
                        Dt = Ac.Add(new TimeSpan(1, 1, 1));

                        // The file is rejected when its creation time is more than 1h1m1s after
                        // its last access, or when its last access is more than 1h1m1s in the
                        // future. Example: accessed 10:00 and created 11:02 gives Dt 11:01:01,
                        // which is before 11:02, so it is rejected.
                        if (Dt < Cr || DateTime.Now.Add(new TimeSpan(1, 1, 1)) < Ac)
                        {
                            Re = false;
                            Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                            Sw.WriteLine(DateTime.Now.ToString() + " LoadKey - key base (2) exception evaluating '" + FileNameKey + "' - " + Ac.ToString() + "/" + Cr.ToString());
                            Sw.WriteLine(FileNameKey + "' content:" + (P.LengthSafe() > 0 ? "->|" + P.LengthSafe() + " bytes|<-" :  " null or empty")); 
                            Sw.Close();
                        }
                        else
                        {
                            // On acceptance the last-access time is set one minute in the past, so
                            // on the next load it again sits just behind the clock and passes the
                            // future-time test.
                            Dt = DateTime.Now.Subtract(new TimeSpan(0, 1, 0));
                            File.SetLastAccessTime(FileNameKey, Dt);
                            Re = true;
                            BaseLicenseGrant_HostKey.HostKeyFileLocation = FileNameKey;
                        }
                    }
                    catch (Exception E)
                    {
                        Re = false;
                        K = BaseLicenseGrant_HostKey.HostKeyEmpty();
                        Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                        Sw.WriteLine(DateTime.Now.ToString() + " LoadKey - key core exception evaluating '" + FileNameKey + "': " + E.ToStringValue());
                        Sw.Close();
                    }
                    // Reached both after the timestamp rejection and after an exception; either
                    // way the existing file will be replaced below.
                    if(!Re)
                    { 
                        Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                        Sw.WriteLine(DateTime.Now.ToString() + " LoadKey - corrupted key voided: " + FileNameKey);
                        Sw.Close(); 
                    }
                }
                else
                { 
                    Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                    Sw.WriteLine(DateTime.Now.ToString() + " LoadKey - file '" + FileNameKey + "' not found.");
                    Sw.Close();
                }

                if(!Re)
                {
                    // FileMode.Create truncates any existing file. The new key is written in the
                    // same length-prefix-plus-bytes layout the loader reads.
                    K = DigitalSignature.PrivateKeyNew();
                    Dy = new FileStream(FileNameKey, FileMode.Create);
                    var Ko = DigitalSignature.ToPrivateBytes(K);
                    var I_ = new byte[4];
                    I_.FromUInt32(0, (uint)Ko.Length);
                    Dy.Write(I_, 0, I_.Length);
                    Dy.Write(Ko, 0, Ko.Length);
                    Dy.Flush();
                    Dy.Close();
                    Re = true;
                    BaseLicenseGrant_HostKey.HostKeyFileLocation = FileNameKey;
                    Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                    Sw.WriteLine(DateTime.Now.ToString() + " LoadKey - key in '" + FileNameKey + "' created.\npublic: " + DigitalSignature.ToPublicString(K, true));
                    Sw.Close();
                }
            }
            catch (Exception E)
            {
                // Any failure while logging or creating the key lands here. Nothing is rethrown,
                // so callers only see the returned parameters.
                Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                Sw.WriteLine(DateTime.Now.ToString() + " LoadKey - key exception creating '" + FileNameKey + "': " + E.ToStringValue());
                Sw.Close();
            }
            return K;
        }

        public static RSAParameters HostKey
        {
            get 
            {
                // Initialization runs on every access until it succeeds once; after that the
                // cached key is returned without touching the file.
                if (!BaseLicenseGrant_HostKey.Initialized)
                {
                    try
                    {
                        bool No;

                        No = false;
                        // The variable's value is split into locations and only existing
                        // directories are kept; a lookup that throws counts as nonexistent.
                        var Loc = Basics.EnvironmentVariable.Value2Locations(Basics.EnvironmentVariable.Get(BaseLicenseGrant_HostKey.EnvironmentVariable)).Filter(sx => { try { return Directory.Exists(sx); } catch { return false; } });
                        // The environment location is used only when exactly one existing
                        // directory remains. With zero or several, the key sits in the entry
                        // assembly's own directory.
                        var Pt = Loc.Length == 1 ? Path.Combine(Loc[0], BaseLicenseGrant_HostKey.FileNameKey) : Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetEntryAssembly().CodeBase).AbsoluteOrFilePath()), BaseLicenseGrant_HostKey.FileNameKey);
                        if (File.Exists(Pt))
                        {
                            byte[] P;

                            FileStream F;
                            P = null;
                            try
                            {
                                F = null;
                                Exception Ex_ = null;
                                // Same five-attempt, 150 ms retry as in LoadKey; a final failure
                                // is rethrown to the catch below.
                                for(int i = 0; i < 5; i++)
                                {
                                    try
                                    {
                                        F = new FileStream(Pt, FileMode.Open);
                                        break;
                                    }
                                    catch (Exception e_)
                                    {
                                        Ex_ = e_;
                                    }
                                    Thread.Sleep(150);
                                }
                                if (F == null) throw Ex_;
                                var By = new byte[4];
                                F.Read(By, 0, By.Length);
                                // The 4-byte prefix gives the key length, so the buffer size comes
                                // straight from the file.
                                P = new byte[By.ToUInt32(0)];
                                if (BaseLicenseGrant_HostKey.ExDaPrt) P[0]++;
                                F.Read(P, 0, P.Length);
                                // The cache is filled before validation. On any later failure the
                                // catch resets it, or the regeneration step replaces it.
                                BaseLicenseGrant_HostKey.HostKey_ = DigitalSignature.ToRSAParameters(P);
                                F.Close();

                                var Ka = new RSACryptoServiceProvider();
                                Ka.ImportParameters(BaseLicenseGrant_HostKey.HostKey_);

                                var Cr = File.GetCreationTime(Pt);
                                var Ac = File.GetLastAccessTime(Pt);
                                var Dt = Ac.Add(new TimeSpan(1, 1, 1));

                                // Same timestamp rule as in LoadKey: a creation time more than
                                // 1h1m1s after last access, or a last access more than 1h1m1s
                                // ahead of now, voids the file.
                                if (Dt < Cr || DateTime.Now.Add(new TimeSpan(1, 1, 1)) < Ac)
                                {
                                    No = false;
                                    var Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                                    Sw.WriteLine(DateTime.Now.ToString() + " - key base (1) exception evaluating '" + Pt + "' - " + Ac.ToString() + "/" + Cr.ToString());
                                    Sw.WriteLine(Pt + "' content:" + (P.LengthSafe() > 0 ? "->|" + P.LengthSafe() + " bytes|<-" : " null or empty")); 
                                    Sw.Close();
                                }
                                else
                                {
                                    Dt = DateTime.Now.Subtract(new TimeSpan(0, 1, 0));
                                    File.SetLastAccessTime(Pt, Dt);
                                    No = true;
                                    HostKeyFileLocation = Pt;
                                }
                            }
                            catch (Exception Ex)
                            {
                                No = false;
                                // The cache is reset to empty parameters, so a later failure
                                // cannot leave a half-parsed key behind.
                                BaseLicenseGrant_HostKey.HostKey_ = new RSAParameters();
                                var Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                                Sw.WriteLine(DateTime.Now.ToString() + " - key core exception evaluating '" + Pt + "': " + Ex.ToStringValue());
                                Sw.WriteLine(Pt + "' content:" + (P.LengthSafe() > 0 ? "->|" + P.LengthSafe() + " bytes|<-" : " null or empty")); 
                                Sw.Close();
                            }
                            if(!No)
                            { 
                                var Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                                Sw.WriteLine(DateTime.Now.ToString() + " - corrupted key voided: " + Pt);
                                Sw.WriteLine(Pt + "' content:" + (P.LengthSafe() > 0 ? "->|" + P.LengthSafe() + " bytes|<-" : " null or empty")); 
                                Sw.Close(); 
                            }
                        }
                        else
                        { 
                            var Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                            Sw.WriteLine(DateTime.Now.ToString() + " - file '" + Pt + "' not found.");
                            Sw.Close();
                        }

                        // Runs when the file is missing, rejected or unreadable: a new key
                        // overwrites the file at Pt and becomes the cached key.
                        if(!No)
                        {
                            BaseLicenseGrant_HostKey.HostKey_ = DigitalSignature.PrivateKeyNew();
                            var Dy = new FileStream(Pt, FileMode.Create);
                            var Ko = DigitalSignature.ToPrivateBytes(BaseLicenseGrant_HostKey.HostKey_);
                            var I_ = new byte[4];
                            I_.FromUInt32(0, (uint)Ko.Length);
                            Dy.Write(I_, 0, I_.Length);
                            Dy.Write(Ko, 0, Ko.Length);
                            Dy.Flush();
                            Dy.Close();
                            No = true;
                            HostKeyFileLocation = Pt;
                            var Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                            Sw.WriteLine(DateTime.Now.ToString() + " - key in '" + Pt + "' created.\npublic: " + DigitalSignature.ToPublicString(BaseLicenseGrant_HostKey.HostKey_, true));
                            Sw.Close();
                        }
                        // Only reached without an exception, so a failure during regeneration
                        // skips this line and leaves initialization pending.
                        if (No) BaseLicenseGrant_HostKey.Initialized = true;
                    }
                    catch (Exception Ex)
                    {
                        var Sw = new StreamWriter(BaseLicenseGrant_HostKey.FileNameLog, true);
                        Sw.WriteLine(DateTime.Now.ToString() + " - key exception creating 'BaseLicenseGrant_HostSignature.key': " + Ex.ToStringValue());
                        Sw.Close();
                        // Initialization stays pending, so HostKey_ may hold empty or partly set
                        // parameters, and the next access repeats the whole sequence.
                        BaseLicenseGrant_HostKey.Initialized = false;
                    }
                }

                // Callers receive the result of DigitalSignature.Clone applied to the cached
                // field, not the field itself. If initialization never succeeded, this is whatever
                // the cache holds, possibly the empty default.
                return DigitalSignature.Clone(BaseLicenseGrant_HostKey.HostKey_);
            }
        }
    }
}
