/*
 * Validates a host-bound signed license file once, in the static constructor, and then answers
 * license requests from the published results. The constructor searches several directories for a
 * license file, decrypts and verifies it, checks it against the current host's profile, and fills
 * the static expiration, release-date, module and worker-key fields. If no license validates, it
 * writes a license request file describing this host. GetGrant and EnabledModules only read those
 * static fields, so every grant depends on what the constructor found.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace Basics {
	[DisplayName("FilmQA, Contoso Coatings, Host dedicated signed license")]
	public sealed class BaseLicenseGrant_HostSignature : IBaseLicenseGrant {

		/// <summary>
		/// Sender public key in the text form accepted by DigitalSignature.ToRSAParameters; it is
		/// parsed once into PublicKeySender.
		/// </summary>
		private const String str_PublicKeySender = "01-00-01|A7-7D-BB-70-54-A8-5E-D4-FC-E2-A2-10-C2-D9-6A-31-"
		+"C8-E9-67-D2-71-A7-DB-E4-26-67-9B-B0-1B-8C-37-83-11-03-B1-94-98-54-B1-39-8E-56-6E-02-C0-BB-3A-A9-E4-"
		+"19-0E-95-9C-15-D0-3D-2A-52-03-B8-27-D9-95-64-C6-C7-F9-42-A0-67-FA-D5-5E-D8-4A-DA-47-04-3D-0E-02-83-5"
		+"A-09-43-56-66-54-59-AB-E4-72-BD-79-F9-8D-31-3F-DA-78-97-77-59-BB-73-54-7C-FD-E7-1B-39-6D-C7-BF-33-94"
		+"-88-BA-75-8D-F6-4D-A0-C4-8D-A3-F8-43";

		private const string LicenseFileMask = "BaseLicenseGrant_*.txt";
		private const string EnvironmentVariable = "BaseLicenseTxtLocation";
		private const string WorkKey_Case = "FilmQaWinCtrl.Case_LicenseBlock,TorteRenFilmQaWinCtrl";
		private const String FileNamePrefix = "BaseLicenseGrant_";
		private const String FileNameExt = ".txt";
		private const String FileNameByteExt = ".bytes.txt";
		/// <summary>
		/// Relative path, so it resolves against the process's current directory. Whether this file
		/// already exists there is what switches logging on.
		/// </summary>
		private static readonly string FileNameLog = "BaseLicenseGrant_HostSignature.log";
		private static bool Logging_ = false;
		/// <summary>
		/// Static field initializers run before the static constructor body, so both keys are ready
		/// when the license is decrypted.
		/// </summary>
		private static readonly RSAParameters PublicKeySender = DigitalSignature.ToRSAParameters(str_PublicKeySender, true);
		private static RSAParameters PrivateKeyReceiver = BaseLicenseGrant_HostKey.HostKey;
		private static readonly DateTime Expiration;
		private static readonly DateTime ReleaseDate;
		public static readonly string LicenseFileLocation;
		public static readonly string WorkerKeys;
		private static readonly string WorkerKey;
		public static readonly string[] Modules;
		public static bool Logging {
			get {
				return Logging_;
			}
			set {
				Logging_ = value;
			}
		}

		/// <summary>
		/// Runs once per AppDomain. Any exception in the search or decryption is caught below and
		/// leaves the license invalid, so failures appear as a null grant rather than a
		/// type-initialization error.
		/// </summary>
		static BaseLicenseGrant_HostSignature() {
			bool LicenseInvalid = true;
			String license_dir = string.Empty;
			Profile that = null;
			Profile this_ = null;
			String license_name = string.Empty;
			List<String> names_verified = new List<string>();
			ExceptionCollector ex = new ExceptionCollector();
			String[] license_names = null;
			String license_file_text = null;
			try {
				// Both dates start long past, so GetGrant refuses grants unless a validated
				// license replaces Expiration.
				Expiration = new DateTime(1856, 1, 27);
				ReleaseDate = new DateTime(1856, 1, 27);

				// Search order: the entry assembly's directory, this assembly's directory, the
				// locations in the environment variable, the host key file's directory, then the
				// host key's initial directory. Each later step runs only while nothing has been
				// found.
				license_dir = Path.GetDirectoryName(new Uri(Assembly.GetEntryAssembly().CodeBase).AbsoluteOrFilePath());
				license_names = Directory.GetFiles(license_dir, LicenseFileMask);
				if (license_names.Length == 0) {
					license_dir = Path.GetDirectoryName(new Uri(typeof(BaseLicenseGrant_HostSignature).Assembly.CodeBase).AbsoluteOrFilePath());
					license_names = Directory.GetFiles(license_dir, LicenseFileMask);
					names_verified.AddRange(license_names);
				}
				if (license_names.Length == 0) {
					String file_dir = Basics.EnvironmentVariable.Get(EnvironmentVariable);
					string[] locations = Basics.EnvironmentVariable.Value2Locations(file_dir);
					foreach (string location in locations) {
						license_names = Directory.GetFiles(location, LicenseFileMask);
						names_verified.AddRange(license_names);
					}
				}
				if (license_names.Length == 0 && BaseLicenseGrant_HostKey.HostKeyFileLocation != null && Directory.Exists(Path.GetDirectoryName(BaseLicenseGrant_HostKey.HostKeyFileLocation))) {
					license_names = Directory.GetFiles(Path.GetDirectoryName(BaseLicenseGrant_HostKey.HostKeyFileLocation), LicenseFileMask);
					names_verified.AddRange(license_names);
				}
				if (license_names.Length == 0 && BaseLicenseGrant_HostKey.InitialDirectory != null && Directory.Exists(BaseLicenseGrant_HostKey.InitialDirectory)) {
					license_names = Directory.GetFiles(Path.GetDirectoryName(BaseLicenseGrant_HostKey.InitialDirectory), LicenseFileMask);
					names_verified.AddRange(license_names);
				}

				// When several files match, only the first name in the order given by Sort(false)
				// is used.
				if (license_names.Length > 1) license_names = new string[] { license_names.Sort(false)[0] };
				license_names = license_names.RemoveDoublets();
				String[] license_keys = new string[0];
				if (license_names.Length == 1) {
					license_name = license_names[0];
					license_file_text = string.Empty;
					try {
						System.IO.StreamReader sr = new System.IO.StreamReader(license_name);
						license_file_text = sr.ReadToEnd();
						sr.Close();
					} catch (Exception sr_ex) {
						throw new Exception("BaseLicenseGrant_HostSignature: Stream reader exception:\n" + sr_ex.ToStringValue());
					}
					// The file holds text that is converted to bytes, then decrypted with the
					// sender's public key and this host's private key. A result that is not a
					// Profile leaves `that` null and the license invalid.
					Byte[] read_series_of_secure_bytes = license_file_text.ToBytes(true);
					that = DigitalSignature.Receiver.DataObjectDecryption(read_series_of_secure_bytes, PublicKeySender, PrivateKeyReceiver) as Profile;
					if (that != null) {
						try {
							license_keys = new string[0];
							// A KeysAvailable that throws leaves the empty array, and the next
							// line then falls back to Profile.KeysKnown.
							license_keys = that.KeysAvailable;
						} catch { }
						if (license_keys.IsNullOrEmpty()) license_keys = Profile.KeysKnown;
						// Builds the current host's profile over the same keys. The license is
						// accepted only when that profile Includes the licensed one.
						this_ = new Profile(license_keys);
						if (this_ != null && this_.Includes(that)) {
							LicenseInvalid = false;
							LicenseFileLocation = license_name;
							// Without an Expiration entry, the expiration is derived from the
							// license object's Origin. Without a ReleaseDate entry, the release
							// date is DateTime.MaxValue.
							Expiration = license_keys.IndexOf("Expiration") >= 0 ? Profile.DateTimeFromString(that["Expiration"][0]) : ObjectBase.Origin_DateTime(((ObjectBase)that).Origin);
							ReleaseDate = license_keys.IndexOf("ReleaseDate") >= 0 ? DateTime.Parse(that["ReleaseDate"][0]) : DateTime.MaxValue;
							Modules = license_keys.IndexOf("Modules") >= 0 ? that["Modules"] : new string[] { };
							String[] world_keys = that["WorkerKey"];
							// The machine-name match is case-insensitive because the joined value
							// is lowercased first.
							if (that["MachineName"].Concat().ToLower().Contains("build-host.example")) world_keys = world_keys.Append(WorkKey_Case);
							if (world_keys != null && world_keys.Length > 0) {
								WorkerKeys = world_keys.Concat('|');
								// Each worker key is treated as a type name. Names that do not
								// resolve are dropped, and the GUIDs of the rest are joined with
								// commas. For example, two resolvable names and one unknown name
								// give two comma-separated GUIDs.
								WorkerKey = world_keys.Convert(sx => {
									try {
										return RecurSerializable_BinaryFormatter.Type_GetType(sx);
									} catch {
										return null;
									}
								}).Filter(tx => tx != null).Convert(tx => tx.GUID.ToString()).Concat(',');
							}
						}
					}
				}

				// Setting Logging here makes GetGrant append a line for each grant afterwards.
				if (File.Exists(FileNameLog)) {
					try {
						Assembly assembly = Assembly.GetEntryAssembly();
						DateTime datetime_module;
						String @string = assembly.GetModules()[0].FullyQualifiedName;
						try {
							datetime_module = File.GetLastWriteTime(@string);
						} catch {
							datetime_module = DateTime.MinValue;

						}
						Logging = true;
						StreamWriter log = new StreamWriter(FileNameLog, true);
						log.WriteLine("---- Auto Logging " + DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToShortTimeString() + " ----");
						log.WriteLine("Entry: " + assembly.GetModules()[0].FullyQualifiedName);
						log.WriteLine("Version: " + assembly.GetName().Version.ToString());
						log.WriteLine("Release date: " + datetime_module.ToLongDateString());
						log.WriteLine("Expiration: " + Expiration.ToString());
						log.WriteLine("DllDir: " + license_dir);
						log.WriteLine("File names verified: " + (names_verified == null ? "null" : names_verified.ToArray().Concat("\n")));
						log.WriteLine("Origin: " + (that != null ? (!(that is ObjectBase) ? "ProfileLicensed is Not ObjectBase '" + that + "'" : ((ObjectBase)that).Origin) : "ProfileLicensed is null"));
						log.WriteLine("License location: " + license_name);
						log.WriteLine("License files: " + license_names.Concat("\n  "));
						log.WriteLine("License keys: " + (!license_keys.IsNullOrEmpty() ? license_keys.Concat(", ") : "null"));
						log.WriteLine("Worker keys: " + ((that != null && that["WorkerKey"] != null) ? "\n  " + that["WorkerKey"].Concat("\n  ") : "null"));
						log.WriteLine("");
						// The comparison between the host and the license is written even when
						// validation failed, building the host profile on demand. Errors in this
						// part are collected without aborting the log.
						try {
							if (license_keys.IsNullOrEmpty()) license_keys = Profile.KeysKnown;
							if (this_ == null) this_ = new Profile(license_keys);
							log.WriteLine("this.License keys: " + this_.KeysAvailable.Concat(", "));
							log.WriteLine("this.Includes(that) = " + this_.Includes(that).ToString());
							log.WriteLine("this.KeysMatched(that) = " + (that != null ? this_.KeysMatched(that).Concat(", ") : "ProfileLicensed is null"));
							log.WriteLine("that.KeysUnmatched(this) = " + (that != null ? that.KeysUnmatched(this_).Concat(", ") : "ProfileLicensed is null"));
							log.WriteLine("this: ");
							log.WriteLine(this_.ToCsv());
						} catch(Exception exxx) {
							ex.ExceptionRequest(exxx);
						}
						log.WriteLine("that: ");
						try {
							log.WriteLine(that != null ? that.ToCsv() : "null");
						} catch { }
						log.Close();
					} catch (Exception log_ex) {
						MessageBox.Show("Exception attempting to write log file (inner) '" + FileNameLog + "'.\n" + log_ex.ToStringValue(), "Logging error", MessageBoxButtons.OK);
					}
				}
			} catch (Exception log_ex) {
				// Any failure during search, decryption or logging of a valid license ends here
				// and forces the license invalid.
				LicenseInvalid = true;
				if (File.Exists(FileNameLog)) {
					try {
						ex.ExceptionRequest(log_ex);
						StreamWriter log = new StreamWriter(FileNameLog, true);
						log.WriteLine("---- Auto Logging " + DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToShortTimeString() + " ----");
						log.WriteLine("Exception reading '" + license_name + "': ");
						if (license_names != null) log.WriteLine("License files: " + (license_names.Length != 0 ? license_names.Concat("\n  ") : " N/A"));
						if (license_file_text != null) log.WriteLine("License file content: \n" + license_file_text);
						log.WriteLine(ex.Exceptions.Convert(exxx => exxx.ToStringValue()).Concat("\n\n"));
						log.Close();
					} catch (Exception log_log_ex) {
						MessageBox.Show("Exception attempting to write log file (outer) '" + FileNameLog + "'.\n" + log_log_ex.ToStringValue(), "Logging error", MessageBoxButtons.OK);
					}
				}
			}

			// The license request file is written into license_dir and overwrites any file of the
			// same name. If the failure happened before license_dir was set, the empty directory
			// makes the path relative to the current directory.
			if (LicenseInvalid) {
				String file_mask = FileNameDefaultWithoutExtension + FileNameExt;
				try {
					// The host profile is built from the constructor argument true and extended
					// with this assembly's location and full name, so a license can later be
					// produced for it.
					that = new Profile(true);
					String code_base = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
					DateTime datetime_module;
					try {
						datetime_module = File.GetLastWriteTime(code_base);
					} catch {
						datetime_module = DateTime.MinValue;
					}
					that.Add("CodeBase", code_base.ToString());
					that.Add("FullName", Assembly.GetExecutingAssembly().FullName);

					StreamWriter log = new StreamWriter(Path.Combine(license_dir, file_mask), false);
					log.Write(that.ToCsv());
					log.Close();
					if (File.Exists(FileNameLog)) {
						// A byte-form copy of the request is written only when the log file
						// exists.
						file_mask = FileNameDefaultWithoutExtension + FileNameByteExt;
						try {
							log = new StreamWriter(Path.Combine(license_dir, file_mask), false);
							log.Write(that.ToCsvByteArray());
							log.Close();
						} catch (Exception ex_bytes) {
							try {
								MessageBox.Show("Exception attempting to write log file '" + file_mask + "'.\n" + ex_bytes.ToStringValue(), "Logging error", MessageBoxButtons.OK);
							} catch { }
						}
					}
				} catch (Exception log_ex) {
					MessageBox.Show("Exception attempting to write license request file '" + Path.Combine(license_dir, file_mask) + "'.\n" + log_ex.ToStringValue(), "Logging error", MessageBoxButtons.OK);
				}
			}
		}

		/// <summary>
		/// The name combines the machine name, the user name, this assembly's file name and the
		/// current date as year, zero-padded month and zero-padded day. For example, March becomes
		/// 03. The same host and day therefore always give the same name.
		/// </summary>
		private static string FileNameDefaultWithoutExtension {
			get {
				DateTime date = DateTime.Now;
				return "LicenseRequestData_" +
					Environment.MachineName + "_" +
					Environment.UserName + "_" +
					Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase) +
					"_" + date.Year.ToString() + date.Month.ToString("00") + date.Day.ToString("00");
			}
		}

		/// <summary>
		/// Returns null when the instance is not assignable to the requested type, or when the
		/// first segment of the type's namespace is not in the list. For example, Basics.Foo passes
		/// the check and Other.Foo does not.
		/// </summary>
		License IBaseLicenseGrant.GetGrant(LicenseContext context, Type type, object instance) {
			ArrayList libraries_licensed = new ArrayList(new string[] { "Basics", "BasicsWinCtrl", "Numerics", "NumericsWinCtrl", "FilmQaWinCtrl", "Steema" });
			if (!type.IsAssignableFrom(instance.GetType()) || libraries_licensed.IndexOf(type.FullName.Split('.')[0]) < 0)
				return null;
			else if (DateTime.Now < Expiration) {
				if (Logging) {
					try {
						StreamWriter log = new StreamWriter(FileNameLog, true);
						log.WriteLine(DateTime.Now.ToLongTimeString() + " - " + instance.GetType().FullName);
						log.Close();
					} catch (Exception ex_write) {
						MessageBox.Show("Exception attempting to write log file '" + FileNameLog + "'.\n" + ex_write.ToStringValue(), "Logging error", MessageBoxButtons.OK);
					}
				}
				return new BaseLicense(type.GUID.ToString(), "10E3C864-9A6A-4a96-B14E-C0C11D056902", WorkerKey, Expiration, ReleaseDate);
			} else
				return null;
		}

		/// <summary>
		/// Modules is assigned only when a license validates, so this returns null otherwise.
		/// </summary>
		public string[] EnabledModules {
			get {
				return Modules;
			}
		}
	}

}
