/*
 * Entry point of the desktop application. Main wires imaging and DICOM implementation types into
 * static hooks, checks the operating system, write access to the working folder and the license,
 * starts an update check, and builds the main form in the static ffc around a
 * TreatmentObjectContainerWinCtrl. With no argument and no safe mode, AskSelectionMode stores the
 * user's choice in _selectionResult, which HandleBasicMode later turns into a treatment case; a
 * file argument is loaded directly instead. Exceptions during set-up are gathered in an
 * ExceptionCollector and shown on the status label. The About text is rebuilt on every activation
 * of the About dialog from license, host, assembly and runtime data, and reads ffc.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Basics;
using BasicsGraphicsLayer;
using BasicsWinCtrl;
using AutoUpdaterDotNET;
namespace FilmQaWinCtrl {
	/// <summary>
	/// Assembly release application, contains the Main method.
	/// The class attribute LicenceProvider and the license check
	/// at initialization in Main protect the application from
	/// running on computers it is not licensed for.
	/// </summary>
	[LicenseProvider(typeof(BaseLicenseProvider)),
	DisplayName("FilmQA Pro v.7")]
	public sealed class FilmQaPro {
		private const string txt_Debug = "debug";
		private const string txt_Go = "go";
		private const string nl = "\r\n";

		/// <summary>
		/// Read once when the type initialises; used as message box caption and as the main form's
		/// text and name.
		/// </summary>
		static string ApplicationName = typeof(FilmQaPro).DisplayName();
		/// <summary>
		/// Main form, written in Main and read by FilmQaProAboutText for the control count; stays
		/// null if form construction throws.
		/// </summary>
		private static FormFromControl ffc;

		static Color
			ColorEbt = Color.FromArgb(205, 190, 85),
			ColorEbtLight = Color.FromArgb(216, 227, 237),
			ColorEbtDark = Color.FromArgb(174, 158, 70);

		/// <summary>
		/// Written by AskSelectionMode and read by HandleBasicMode; when the selection is not
		/// asked, the enum's default value is left here.
		/// </summary>
		static StartupMode _selectionResult;

		static Image StartUpBanner => Resources.Images.PreDef.GafChromicBannerPro2017;

		/// <summary>
		/// Only instantiated inside FilmQaProAboutText, where LicenseManager.Validate needs an
		/// instance of the licensed type.
		/// </summary>
		private FilmQaPro() {
		}

		/// <summary>
		/// Main function of application
		/// </summary>
		[STAThread]
		public static void Main(string[] args) {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(true);

			// Collects exceptions from the separate set-up blocks so that one failure does not
			// stop the later blocks; they are listed on the status label before the message loop
			// starts.
			Basics.ExceptionCollector ec = new ExceptionCollector();

			try {
				// Image acquisition, bitmap handling and the DICOM control use the Atala
				// implementations, while dose plan reading, the 3D plane selector and treatment
				// headers use the OpenDicom implementation.
				TwainAcquisitionWinCtrl.TwainType = typeof(TwainAtala);
				BitmapManaged.TypeDefault = typeof(BitmapManagedAtala);
				DicomWinCtrl.DicomType = typeof(DicomAtala);

				DosePlanReaderTypes.DicomType = typeof(DicomOpenDicom);
				DicomPlane3DSelectorWinCtrl.DicomType = typeof(DicomOpenDicom);
				TreatmentHeader.DicomType = typeof(DicomOpenDicom);
			} catch (Exception exception) {
				ec.ExceptionRequest( exception);
			}
			try {
				SplitContainerWithGrip.SplitterWidthDefault = 70;
				SplitContainerWithGrip.GripStyleDefault = SplitContainerWithGrip.GripStyles.LineAndDots;
				TabWinCtrl.TabPropertyOnChangeUpdateDefault = true;
				TabWinCtrl.TabPropertyOnDefaultChangeUpdate = true;
			} catch (Exception exception) {
				ec.ExceptionRequest( exception);
			}

			// Only the Ctrl key alone counts; Ctrl together with Shift or Alt does not equal
			// Keys.Control, so start-up is then normal.
			bool safeMode = (Control.ModifierKeys == Keys.Control);
			SplashDialog.DisposeImage = true;
			SplitContainerWithGrip.GripLengthDefault = 32;
			// This GripStyleDefault replaces the LineAndDots value set in the try block above,
			// because it is assigned later.
			SplitContainerWithGrip.GripStyleDefault = SplitContainerWithGrip.GripStyles.Grip;


			Color
				colorBack = ColorEbtLight,
				colorFor = SystemColors.WindowText;

			// Only the first command-line argument is used; any further ones are ignored.
			string argument = args.Length != 0 ? args[0] : null;


			if (!RecurSerializableCollection.ValidOS) {
				// The default button is the second one, No, and any answer other than Yes ends the
				// program.
				if (MessageBox.Show(
					"The operating system on this computer is " + Environment.NewLine + "'" + Environment.OSVersion.VersionString + "'." + Environment.NewLine +
					"There are known compatibility issues." + Environment.NewLine + Environment.NewLine +
					"Try to start application anyway?",
					ApplicationName + " - OS Compatibility", MessageBoxButtons.YesNo, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2, MessageBoxOptions.DefaultDesktopOnly) != DialogResult.Yes) {
					SplashDialog.CloseDialog();
					return;
				}
			}

			string errorMessages = string.Empty;
			// A relative name resolves against the current working directory, so write access is
			// tested there.
			string fileName = Path.GetFullPath(@"WriteTest.$$$$$$");
			// The test file is written, flushed and closed, then checked and deleted; a missing
			// file or any exception makes errorMessages non-empty, with exception texts appended
			// after any earlier message.
			try {
				StreamWriter sw = new StreamWriter(fileName);
				sw.Write(@"1234567890");
				sw.Flush();
				sw.Close();
				if (File.Exists(fileName)) {
					File.Delete(fileName);
				} else {
					errorMessages = @"Unable to write file";
				}
			} catch (Exception exception) {
				errorMessages += exception.ToStringValue();
			}
			if (errorMessages.Length > 0) {
				// Cancel ends the program; OK continues without write access.
				if (DialogResult.OK !=
				    MessageBox.Show(ApplicationName + @" must have file write permission to work properly." + Environment.NewLine +
				                    @"Writing test file " + Environment.NewLine + fileName + Environment.NewLine +
				                    @"an error occured:" + Environment.NewLine +
				                    errorMessages + Environment.NewLine +
				                    @"To fix this, assign write perimission to the " + ApplicationName +
				                    @" application folder." + Environment.NewLine + Environment.NewLine + "Try to start application anyway?",
					                "Write Permission", MessageBoxButtons.OKCancel)) {
					SplashDialog.CloseDialog();
					return;
				}
			}

			// Without a license the program always ends here; the user may first open the license
			// data dialog, but closing it still returns.
			if (!Verify_License.IsLicensed()) {

				if (MessageBox.Show(
					@"Valid '" + ApplicationName + "' license was not granted." +
					"\r\nDo you want to generate the data to apply for a host based license?" +
					"\r\n(Program version " + Assembly.GetExecutingAssembly().GetName().Version + ")",
					ApplicationName + " - License",
					MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
					MessageBoxOptions.DefaultDesktopOnly) == DialogResult.OK) {
					ProfileWinCtrl pc = new ProfileWinCtrl {
						Buttons_Visible = true,
						BackColor = colorBack,
						ForeColor = colorFor,
						Size = new Size(300, 320)
					};
					FormFromControl_Simple dlg = new FormFromControl_Simple(pc, "Local License data") {
						Icon = Resources.Icons.PreDef.Key,
						Size = new Size(500, 620)
					};
					dlg.CenterToScreen();
					// The dialog is centred again on Load, once its final size is known, and the
					// splash is closed so it does not cover the dialog.
					dlg.Load += (e, q) => {
						SplashDialog.CloseDialog();
						dlg.CenterToScreen();
					};
					pc.Button_Ok.Click += (sender, e) => {
						dlg.Close();
					};
					dlg.ShowDialog();
				}
				SplashDialog.CloseDialog();
				return;
			}

			// The handler receives the result of the check started below; it is detached again
			// just before Application.Run.
			AutoUpdater.ReportErrors = true;
			AutoUpdater.ShowSkipButton = false;

			AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
			AutoUpdater.Start("https://updates.vendor.example/version.xml");

			TreatmentObjectContainerWinCtrl toc = null;
			try {
				toc = new TreatmentObjectContainerWinCtrl{ Size = new Size(560,480) };
				// The startup selection is asked only for a plain start; an Empty result ends the
				// program before the main form exists.
				if (argument == null && !safeMode) {
					AskSelectionMode();
					if (_selectionResult == StartupMode.Empty) {
						SplashDialog.CloseDialog();
						return;
					}
				}
				toc = new TreatmentObjectContainerWinCtrl{ Size = new Size(560, 480)};

				FileDialogsFilmQa.CalibrationFunctionFileNameDefault(null);
				ffc = new FormFromControl(
					toc, true, true, true,
					FormFromControl.PaddingDefault);
				if (ffc != null) {
					// Registers getter/setter pairs from two RecurSerializableStatic classes, the
					// one in BasicsWinCtrl and the unqualified one resolved by this file's
					// namespace and usings.
					ffc.ObjectDataFlatInvokingAdd(BasicsWinCtrl.RecurSerializableStatic.GetObjectData, BasicsWinCtrl.RecurSerializableStatic.SetObjectData);
					ffc.ObjectDataFlatInvokingAdd(RecurSerializableStatic.GetObjectData, RecurSerializableStatic.SetObjectData);
					TreatmentObject.BitmapManagedCommandInvoker_StatusStrip = ffc.StatusStrip;
					// The icon depends on the local hour at start-up: before 12:00 the plain icon,
					// from 12:00 on the framed one.
					ffc.Icon = DateTime.Now.Hour < 12 ?  Resources.Icons.PreDef.GafChromic : Resources.Icons.PreDef.GafChromicFramed;
					ffc.AutoSaveConfig = false;
					ffc.AutoSaveUnitSys = true;
					ffc.BackColor = colorBack;
					ffc.ForeColor = colorFor;
					ffc.AskBeforeExiting = true;
					ffc.Text = ApplicationName;
					ffc.Name = ApplicationName;
					// Sets the restore size before maximizing: on a 1920x1080 primary screen this
					// gives 1728x1026.
					ffc.Size = new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.90f), (int)(Screen.PrimaryScreen.Bounds.Height * 0.95f));
					ffc.WindowState = FormWindowState.Maximized;
				}
			} catch (Exception exception) {
				ec.ExceptionRequest( exception);
			}

			// ffc is null only when construction in the try block threw; the collected exceptions
			// are appended to the message.
			if (ffc == null) {
				MessageBox.Show(
					@"Unable to instantiate Windows form." +
					(ec.Exceptions_Length > 0 ? ("\nExceptions:\n" + ec.Exceptions.ToStringValue()) : string.Empty));
				return;
			}
			try {
				AboutDialog adlg = new AboutDialog{
					SizeAutoAdapt = true
				};
				adlg.AboutControl.BannerImage = StartUpBanner;
				// The About control is made three times as tall as the banner bitmap; a banner
				// that is not a Bitmap makes the cast null and the exception lands in the
				// collector.
				adlg.AboutControl.Size = new Size(adlg.AboutControl.Size.Width, (adlg.AboutControl.BannerImage as Bitmap).Height * 3);
				// The text is rebuilt each time the dialog is activated, so memory and control
				// counts are current.
				adlg.Activated += delegate{
					adlg.AboutControl.Text = AboutText;
				};
				ffc.AboutDialog = adlg;
				ffc.Load += delegate(object sender, EventArgs e) {
					SplashDialog.CloseDialog();
					if (args.Length != 0) {
						ffc.StatusLabel_Text = "argument line = " + argument;
					}
				};
				ffc.CenterToScreen();
			} catch (Exception exception) {
				ec.ExceptionRequest( exception);
			}

			if ((ec.Exceptions_Length > 0) && (ffc != null)) {
				// Each collected exception is written to the status label with a 1-based number.
				ec.Exceptions.Iterate((exx, ix) => {
					ffc.StatusLabel_Text = @"Initialization exception " + (ix + 1) + @": " + exx.ToStringValue() + ".";
				});
			}

			// The file argument is ignored in safe mode; the else branch then runs HandleBasicMode
			// with whatever _selectionResult holds.
			if ((argument != null) && !safeMode) {
				// start-up routine: open application from file type
				try {
					// A missing file or an unmatched extension loads nothing and shows no message;
					// extensions are compared as exact, case-sensitive strings.
					if (File.Exists( argument)) {
						string ext = Path.GetExtension( argument);
						IPathManager ipm = FileDialogs.PathManagerBitmap;
						if (ext == FileDialogsFilmQa.PathManagerTreatmentCase.Ext) {
							toc.TreatmentCase_AssignAtLoad_FileName = argument;
						} else if (ext == FileDialogsFilmQa.PathManagerTreatmentObject.Ext) {
							// A single treatment object file is wrapped in a new treatment case; a
							// null cast result is passed on as it is.
							ITreatmentObject to = RecurSerializable.DeserializeFromFile( argument) as ITreatmentObject;
							toc.TreatmentCase_AssignAtLoad = new TreatmentCase( to);
						} else if ((ipm.Ext == ext) || (ipm.ExtAlternative.IndexOf(ext) >= 0)) {
                            BitmapManaged bitmap = BitmapManaged.New();
                            // A registered file handler is preferred and the bitmap takes the name
                            // of the read bitmap; otherwise the file is read directly and named
                            // after the file without its extension.
                            IFileHandler<BitmapManaged> reader = BitmapManagedFileHandlerColl.FileExtensionToFileHandler(ext, true);
						    if (reader != null) {
                        		BitmapManaged bFile = reader.Reader(argument);
						        bitmap.AssignFrom( bFile);
						        bitmap.Name = bFile.Name;
						    } else {
						        bitmap.BitmapFromFile(argument);
						        bitmap.Name = Path.GetFileNameWithoutExtension(argument);
						    }
                            TreatmentObject_ImageOnlyMultipleBitmap toib = new TreatmentObject_ImageOnlyMultipleBitmap();
							toib.AddBitmapManagedArray(new[] { bitmap });
							toc.TreatmentCase_AssignAtLoad = new TreatmentCase(toib);
						}
					}
				} catch (Exception exception) {
					// Failures while loading the argument file do not stop start-up; they only
					// appear on the status label.
					ffc.StatusLabel_Text = @"Unable to process file name argument '" + argument + "'.\n" + exception.ToStringValue();
				}
			}
			else {
				HandleBasicMode(toc);
			}

			ffc.StatusLabel_Text = safeMode ? @"SafeMode" :
				@"To start in safe mode press Ctrl key at start up.";
			if (safeMode) {
				// Safe mode also turns off AutoLoadIniFileDefault before the form is shown.
				ffc.AutoLoadIniFileDefault = false;
			}

			try {
				AutoUpdater.CheckForUpdateEvent -= AutoUpdaterOnCheckForUpdateEvent;
				// An exception escaping the message loop is appended to ApplicationException.txt
				// in the working directory with the type name and local time and date.
				Application.Run(ffc);
			} catch (Exception exception) {
				StreamWriter sw = new StreamWriter("ApplicationException.txt", true);
				sw.WriteLine(typeof(FilmQaPro).FullName + " " + DateTime.Now.ToLongTimeString() + " " + DateTime.Now.ToLongDateString());
				sw.WriteLine("Exception: ");
				sw.WriteLine(exception.ToStringValue());
				sw.Close();
			}
		} // static void Main


		/// <summary>
		/// Turns the startup choice into a treatment case assigned to the container at load; Recent
		/// opens BaseControl.openFileAt instead, and Open and Empty assign nothing.
		/// </summary>
		static void HandleBasicMode(TreatmentObjectContainerWinCtrl container)
		{
			Type 
				type = null;
			switch (_selectionResult) {
				case StartupMode.Empty:
					return;
				case StartupMode.DosePlan2Dose:
					type = typeof(TreatmentObject_DoseToPlanComparison);
					break;
				case StartupMode.StarShot:
					type = typeof(TreatmentObject_StarShotMultipleBitmap);
					break;
				case StartupMode.PicketFence:
					type = typeof(TreatmentObject_PicketFence);
					break;
				case StartupMode.FlatnessSymmetry:
					type = typeof(TreatmentObject_FlatnessSymmetryMultipleBitmap);
					break;
				case StartupMode.FreeForm:
					type = typeof(TreatmentObject_ImageOnlyMultipleBitmap);
					break;
                case StartupMode.MultipleStripLateral:
                    type = typeof(TreatmentObject_MultipleStripLateralCorrectionCalibration);
                    break;
				case StartupMode.Recent:
					if (File.Exists(BaseControl.openFileAt)) {
						TreatmentObjectContainerWinCtrl.TreatmentCase_Access(BaseControl.openFileAt, container);
					} else {
						SplashDialog.CloseDialog();
						MessageBox.Show("The file could not be reached. It might have been relocated or deleted.", "File Not Found!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					break;
				case StartupMode.Open:
					break;
				default:
					// Main calls this method outside any try block, so this exception ends
					// start-up.
					throw new ArgumentOutOfRangeException();
			}
			// type stays null for Recent, Open and Empty, so only the modes with a treatment
			// object type build a new case with one object.
			if (type != null) {
				TreatmentCase tc = new TreatmentCase();
				(tc).TObjAdd(type);
				container.TreatmentCase_AssignAtLoad = tc;
			}

		}


		static void AskSelectionMode()
		{
			// The form starts TopMost so that it appears in front; Form_Shown clears TopMost once
			// it is visible.
			var form = new StartupForm { 
				BackColor = ColorEbtLight,
				ForeColor = SystemColors.WindowText,
				TopMost = true,
				recentCases = TreatmentObjectContainerWinCtrl.getMostRecentlyUsedCases(),
				recentDidSet = true
			};
			form.Shown += Form_Shown;
			// The splash is closed while the selection form is open and started again with the
			// banner only if a mode other than Empty was chosen.
			SplashDialog.CloseDialog();
			_selectionResult = form.GetSelection();
			if (_selectionResult != StartupMode.Empty) {
				SplashDialog.StartDialog(StartUpBanner);
			}
			// The choice is also copied to BaseControl.StartupMode for code outside this class.
			BaseControl.StartupMode = _selectionResult;
		}

		public static void Form_Shown(object sender, EventArgs e)
		{
			(sender as StartupForm).TopMost = false;
		}
        
		/// <summary>
		/// A null argument is treated as a failed check and reported; otherwise the user is asked
		/// only when an update is available.
		/// </summary>
		static void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
		{
			if (args != null) {
				if (args.IsUpdateAvailable) {
					var result = MessageBox.Show($@"There is a newer version {args.CurrentVersion} available. You are currently using version {args.InstalledVersion}. Would you like to update the application now?", @"Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
					if (result.Equals(DialogResult.Yes))
					{
						try
						{
							// After a successful download every process with this program's
							// process name is killed, other instances first and then the current
							// one, so Main never returns normally on this path.
							if (AutoUpdater.DownloadUpdate())
							{
								var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
								System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName)
									.Where(t => t.Id != currentProcess.Id).ToList().ForEach(t => t.Kill());
								currentProcess.Kill();
							}
						}
						catch (Exception exception)
						{
							MessageBox.Show(exception.Message, exception.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
			else
			{
				MessageBox.Show(@"FilmQA Pro attempted to check for an update but there is a problem reaching the update server. Please check your internet connection and try again later.", @"Update check failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Computed anew on each read.
		/// </summary>
		public static string AboutText => FilmQaProAboutText();

        /// <summary>
        /// Builds the text step by step; any exception not caught locally returns the text built so
        /// far followed by the formatted exception.
        /// </summary>
        static string FilmQaProAboutText() {
				string
					info = string.Empty;
				try {
 					info =
						"Copy right:" + nl +
						"This computer program is protected by copyright law and international treaties. " + nl +
						"Unauthorised reproduction or distribution of this program, or any portion of it, may result " +
						"in severe civil and criminal penalties, " +
						"and violators will be prosecuted to the maximum extent possible under the law." + nl + nl +
						"Disclaimer:\r\n" +
						BasicsWinCtrl.AboutWinCtrl.Disclaimer("Dorbelia") +
						"\r\nSee End User License Agreement (EULA) for details, copy available in '" + ApplicationName +
						"' application folder.";
					if (BaseLicenseProvider.LicOwnerDescription.Length > 0) {
						info += "\r\n\r\nLicensed to '" + BaseLicenseProvider.LicOwnerDescription + "'";
					}
					// LicenseManager.Validate throws a LicenseException when no license is
					// granted, which is caught by the outer catch.
					BaseLicense lic = LicenseManager.Validate(typeof(FilmQaPro), new FilmQaPro()) as BaseLicense;
					info += nl;
					if (lic != null) {
						// Each '|'-separated part of OwnerKey must parse as a Guid; at the first
						// part that does not, "none" is appended and the list stops, so "guidA|x"
						// shows one derived key and then "none".
						string[] lKeys = lic.OwnerKey.Split('|');
						info += "License ids: ";
						for (int i = 0; i < lKeys.Length; i++) {
							try {
								info += nl + @"  " + RecurSerializable.GuidToDerivedKey(new Guid(lKeys[i]));
							} catch {
								info += @"none";
								break;
							}
						}
						// A blank WorkerKey gives an empty array and "N/A"; otherwise the key is
						// split on '|' and ',' with empty parts dropped.
						lKeys = lic.WorkerKey.IsNullOrTrimmedEmpty() ? new string[0] : lic.WorkerKey.Split(new[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries);
						info += nl + @"Worker ids: ";
						if (lKeys.Length > 0) {
							for (int i = 0; i < lKeys.Length; i++) {
								try {
									info += nl + @"  " + RecurSerializable.GuidToDerivedKey(new Guid(lKeys[i]));
								} catch {
									info += @"none";
									break;
								}
							}
						} else {
							info += nl + @"  N/A";
						} // if lKeys Count
						info += nl + @"Renewal due: " + lic.Expiration.ToShortDateString();
						// DateTime.MaxValue marks a license without an update limit and is shown
						// as N/A.
						info += nl + @"Last possible update: " + (lic.LastUpdate != DateTime.MaxValue ? lic.LastUpdate.ToShortDateString() : "N/A");
					}

					info += nl + @"Host: " + Environment.UserDomainName + @"\" + Environment.UserName + @"  @  " + Environment.MachineName;

					Assembly defAssembly = typeof(FilmQaPro).Assembly;
					string defAssemblyPath = defAssembly.GetModules()[0].FullyQualifiedName;
					DateTime releaseTime;
					try {
						// The release date is the last write time of the file of the assembly's
						// first module; if it cannot be read, DateTime.MinValue is shown instead.
						releaseTime = File.GetLastWriteTime(defAssemblyPath);
					} catch {
						releaseTime = DateTime.MinValue;
					}
					info += "\r\n\r\nCode base: " + defAssemblyPath;

					info += "\r\nRelease date: " + releaseTime.ToLongDateString();
					info += "\r\nVersion: " + defAssembly.GetName().Version;

					try {
						// WorkingSet is in bytes, so 104857600 bytes shows as "100.00 MB".
						info += "\r\n\r\nMemory committed: " + (Environment.WorkingSet / (1024.0 * 1024.0)).ToString("0.00 MB");
					} catch (Exception exception) {
						info += "\r\nMemory committed: Exception\r\n" + exception.ToStringValue();
					}
					try {
						// ffc is still null if the form was never built; the resulting exception
						// text is written into the About text.
						info += "\r\nControls assigned: " + ffc.Controls.CountAll();
					} catch (Exception exception) {
						info += "\r\nControls assigned: Exception\r\n" + exception.ToStringValue();
					}
					// Scaling relative to 96 dpi: 144 dpi gives a factor of 1.5 on both axes.
					PointF dpiScaling = new PointF(BaseControl.Graphics.DpiX / 96f, BaseControl.Graphics.DpiY / 96f);
					info += "\r\nWindows scaling: " + ImageToolBase.ToStringConverter_StretchFactor(dpiScaling);
					// The applied scaling is listed only when it differs noticeably from the
					// Windows scaling.
					if (!dpiScaling.Subtract(BaseControl.ScreeResolutionDpiScaling).IsNearEmpty()) {
						info += "\r\nApplied scaling: " + ImageToolBase.ToStringConverter_StretchFactor(BaseControl.ScreeResolutionDpiScaling);
					}
					info += "\r\nIcons consumed: " + Resources.Icons.IconsRequested + "  (" + UserInterfaceItem.IconDisposedAssignment + " dsp)";

					// Failures while describing the Twain and bitmap types are suppressed, and
					// those lines are left out.
					try {
						if (TwainAcquisitionWinCtrl.TwainType != null) {
							info += "\r\n\r\nTwain type: " + TwainAcquisitionWinCtrl.TwainType;
							info += "\r\nTwain code base: " + TwainAcquisitionWinCtrl.TwainType.Assembly.FullName;
						} else {
							info += "\r\n\r\nTwain type: not assigned";
						}
					}
					catch { }
					try {
						if (BitmapManaged.TypeDefault != null) {
							info += "\r\n\r\nBitmap type: " + BitmapManaged.TypeDefault;
							info += "\r\nBitmap code base: " + BitmapManaged.TypeDefault.Assembly.FullName;
						} else {
							info += "\r\n\r\nBitmap type: not assigned";
						}
					}
					catch { }
					info += "\r\n\r\nContact :";
					info += "\r\ne-mail: support@vendor.example\r\nweb: http://www.vendor.example/\r\nmail: Dorbelia, Advanced Materials Group, 100 Sample Street, Sampletown, NJ 00000, USA.\r\nphone: 001 (555) 010 0000";
					return info;
				} catch (Exception exception) {
					return info + nl + exception.ToString(nl, 20, true);
				}
			}
	}
}
