/*
 * Starts the application by wiring implementation types and UI defaults into static hooks, then
 * passing three gates: an OS check, a test write in the current directory, and a license check. It
 * then starts an update check. Unless a command-line argument or safe mode skips it, the user
 * picks a startup mode, which may run a separate point-dose window instead. Otherwise the main
 * container is built and loaded from the argument or the chosen mode, and Run shows it. Setup
 * exceptions go into an ExceptionCollector and appear on the status strip instead of aborting.
 * _selectionResult is written by AskSelectionMode and read later by Main and HandleBasicMode, so
 * that order must hold.
 */
namespace FilmQaPro
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using AutoUpdaterDotNET;
    using Basics;
    using BasicsWinCtrl;
    using FilmQaWinCtrl;
    using PointDoseCtrl;
    using Resources;

    [LicenseProvider(typeof(BaseLicenseProvider))]
    [DisplayName("FilmQA Pro v.8")]
    public sealed partial class FilmQaPro
    {
        /// <summary>
        /// Title shared by dialog captions, the main form's Text and Name, and AboutText; computed
        /// by a helper from this class's type.
        /// </summary>
        private static String ApplicationName = Basics.ClassExtensions.DisplayName(typeof(FilmQaPro));

        /// <summary>
        /// Used as the About dialog banner and to reopen the splash after mode selection. The
        /// sizing in Main casts it to Bitmap, so any other Image type ends in a collected
        /// exception.
        /// </summary>
        private static Image StartUpBanner
        {
            get { return Images.PreDef.GafChromicBannerProV8; }
        }

        /// <summary>
        /// WinForms dialogs, the message loop and TWAIN acquisition need a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        public static void Main(String[] args)
        {
            // Both calls must come before any control or form is created, or they have no effect
            // or throw.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(true);
            // Collects setup exceptions so a failing step does not stop startup; they are later
            // shown on the status strip or in the failure message.
            ExceptionCollector coll = new ExceptionCollector();
            try
            {
                // Registers the concrete TWAIN, bitmap and DICOM types that the library controls
                // create. It runs before any of those controls exist, and a failure here is
                // collected, not fatal.
                TwainAcquisitionWinCtrl.TwainType = typeof(TwainAtala);
                BitmapManaged.TypeDefault = typeof(BitmapManagedAtala);
                // Puts the TIF and PNG file handlers at index 0 of the handler list, ahead of the
                // handlers already registered.
                BitmapManagedFileHandlerColl.HandlerTypes_Insert(0, typeof(BitmapManagedFileHandlerTif), typeof(BitmapManagedFileHandlerPng));
                DicomWinCtrl.DicomType = typeof(DicomAtala);
                DosePlanReaderTypes.DicomType = typeof(DicomOpenDicom);
                DicomPlane3DSelectorWinCtrl.DicomType = typeof(DicomOpenDicom);
                TreatmentHeader.DicomType = typeof(DicomOpenDicom);
            }
            catch (Exception te) { coll.ExceptionRequest(te); }
            try
            {
                // Default layout settings for controls created later. GripStyleDefault is set
                // again a few lines below, so AlwaysRect is the value that ends up in use.
                SplitContainerWithGrip.SplitterWidthDefault = 70;
                SplitContainerWithGrip.GripStyleDefault = SplitContainerWithGrip.GripStyles.Invert;
                TabWinCtrl.TabPropertyOnChangeUpdateDefault = true;
                TabWinCtrl.TabPropertyOnDefaultChangeUpdate = true;
            }
            catch (Exception te) { coll.ExceptionRequest(te); }

            // Safe mode is read only here: Ctrl must be held at this moment. It skips the mode
            // selection and the argument handling, and it turns off loading the ini file.
            bool safeMode = Control.ModifierKeys == Keys.Control;

            SplashDialog.DisposeImage = true;
            SplitContainerWithGrip.GripLengthDefault = 32;
            SplitContainerWithGrip.GripStyleDefault = SplitContainerWithGrip.GripStyles.AlwaysRect;
            // Colours shared by the license dialogs and the main form.
            Color BackColor = ColorEbtLight;
            Color ForeColor = SystemColors.WindowText;

            // Only the first argument is used; any others are ignored.
            String commandLineArg1 = args.Length > 0 ? args[0] : null;

            // The second button (No) is the default, so pressing Enter exits. Only an explicit Yes
            // lets startup continue.
            if (!RecurSerializableCollection.ValidOS && MessageBox.Show("The operating system on this computer is \r\n'"
                + Environment.OSVersion.VersionString
                + "'.\r\nThere are known compatibility issues.\r\n\r\n"
                + "Try to start application anyway?",
                ApplicationName + " - OS Compatibility", MessageBoxButtons.YesNo,
                 MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2, MessageBoxOptions.DefaultDesktopOnly) != DialogResult.Yes)
            {
                SplashDialog.CloseDialog();
                return;
            }

            String exWrRd = String.Empty;
            // The test file is resolved against the current working directory, not the
            // executable's folder, so a shortcut with a different working directory tests another
            // location.
            String filewrTestFileName = Path.GetFullPath("WriteTest.$$$$$$");
            try
            {
                StreamWriter swts = new StreamWriter(filewrTestFileName);
                swts.Write("1234567890");
                swts.Flush();
                swts.Close();
                // Existence after Close confirms the write. Any exception text or the missing-file
                // note makes exWrRd non-empty and triggers the prompt below.
                if (File.Exists(filewrTestFileName))
                    File.Delete(filewrTestFileName);
                else
                    exWrRd = "Unable to write file";
            }
            catch (Exception te) { exWrRd += te.ToStringValue(); }
            // Startup continues despite the failed write test only if the user presses OK; Cancel
            // or closing the box exits.
            if (exWrRd.Length > 0 && DialogResult.OK != MessageBox.Show(ApplicationName + " must have file write permission to work properly.\r\n"
                + "Writing test file \r\n" + filewrTestFileName + "\r\nan error occured:\r\n" + exWrRd + "\r\nTo fix this,"
                + " assign write perimission to the " + ApplicationName + " application folder."
                + "\r\n\r\nTry to start application anyway?",
                 "Write Permission", MessageBoxButtons.OKCancel)
                )
            {
                SplashDialog.CloseDialog();
                return;
            }

            // Without a license the program never reaches the main form. The user may open a
            // dialog that produces host data for a license request, and the method returns either
            // way.
            if (!Verify_License.IsLicensed())
            {
                if (MessageBox.Show("Valid '" + ApplicationName + "' license was not granted.\r\n"
                           + @"Do you want to generate the data to apply for a host based license?"
                           + "\r\n(Program version " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + ")",
                           ApplicationName + " - License", MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                           MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly
                           ) == DialogResult.OK)
                {
                    ProfileWinCtrl pwc = new ProfileWinCtrl()
                    {
                        Buttons_Visible = true,
                        BackColor = BackColor,
                        ForeColor = ForeColor,
                        Size = new Size(300, 320),
                    };
                    FormFromControl_Simple dlg = new FormFromControl_Simple(pwc, "Local License data")
                    {
                        Icon = Icons.PreDef.Key,
                        Size = new Size(500, 620),
                    };
                    dlg.CenterToScreen();
                    // The splash is closed on Load so it does not cover the modal dialog, and the
                    // dialog is centred again once its final size is known.
                    dlg.Load += (e, t) => { SplashDialog.CloseDialog(); dlg.CenterToScreen(); };
                    pwc.Button_Ok.Click += (sender, e) =>
                       {
                           dlg.Close();
                       };
                    // Blocks until the user closes the dialog or presses OK.
                    dlg.ShowDialog();
                }
                SplashDialog.CloseDialog();
                return;
            }

            // Starts the update check with this handler attached. Run detaches the handler just
            // before entering the message loop.
            AutoUpdater.ReportErrors = true;
            AutoUpdater.ShowSkipButton = false;
            AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
            AutoUpdater.Start("https://updates.example/version.xml");

            TreatmentObjectContainerWinCtrl cont = null;
            try
            {
                cont = new TreatmentObjectContainerWinCtrl()
                {
                    Size = new Size(560, 480),
                };
                // The start form appears only when there is no argument and no safe mode. In the
                // other cases _selectionResult keeps its prior value for HandleBasicMode.
                if (commandLineArg1 == null && !safeMode)
                {
                    AskSelectionMode();
                    if (_selectionResult == StartupMode.Cancel)
                    {
                        SplashDialog.CloseDialog();
                        return;
                    }
                    else if (StartupMode.PointDose == _selectionResult)
                    {
                        // Point-dose mode needs the Pnt-Dos module and runs its own window with
                        // its own message loop. Main then returns whether or not that window ran,
                        // so the main form below is never built in this mode.
                        if (BaseLicenseProvider.EnabledModules.Contains("Pnt-Dos"))
                        {
                            PointDoseWindow pdc = new PointDoseWindow();
                            pdc.Load += (sender, e) => { SplashDialog.CloseDialog(); };
                            FilmQaPro.Run(pdc);
                        }
                        else
                        {
                            if (MessageBox.Show("Valid '" + ApplicationName + "' Pnt-Dos license was not granted.\r\n"
                                      + @"Do you want to generate the data to apply for an updated host based license?"
                                      + "\r\n(Program version " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + ")",
                                      ApplicationName + " - Pnt-Dos License", MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                                      MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly
                                      ) == DialogResult.OK)
                            {
                                // Unlike the first license dialog, this one is given the Pnt-Dos
                                // module, so the generated data asks for that module.
                                ProfileWinCtrl pwc = new ProfileWinCtrl(new string[] { "Pnt-Dos" })
                                {
                                    Buttons_Visible = true,
                                    BackColor = BackColor,
                                    ForeColor = ForeColor,
                                    Size = new Size(300, 320),
                                };
                                FormFromControl_Simple dlg = new FormFromControl_Simple(pwc, "Local License data")
                                {
                                    Icon = Icons.PreDef.Key,
                                    Size = new Size(500, 620),
                                };
                                dlg.CenterToScreen();
                                dlg.Load += (e, t) => { SplashDialog.CloseDialog(); dlg.CenterToScreen(); };
                                pwc.Button_Ok.Click += (sender, e) =>
                                {
                                    dlg.Close();
                                };
                                dlg.ShowDialog();
                            }
                            SplashDialog.CloseDialog();
                        }
                        return;
                    }
                }
                // This container is the one handed to the form and filled from the argument or the
                // startup mode.
                cont = new TreatmentObjectContainerWinCtrl()
                {
                    Size = new Size(560, 480),
                };
                FileDialogsFilmQa.CalibrationFunctionFileNameDefault(null);
                // Stored in the static ffc, which AboutText also reads for the control count.
                ffc = new FormFromControl(cont, true, true, true);
                if (ffc != null)
                {
                    // Registers getter/setter pairs so static settings of both control libraries
                    // are included in the form's stored object data.
                    ffc.ObjectDataFlatInvokingAdd(BasicsWinCtrl.RecurSerializableStatic.GetObjectData, BasicsWinCtrl.RecurSerializableStatic.SetObjectData);
                    ffc.ObjectDataFlatInvokingAdd(FilmQaWinCtrl.RecurSerializableStatic.GetObjectData, FilmQaWinCtrl.RecurSerializableStatic.SetObjectData);
                    // Bitmap commands in every treatment object report to this form's status
                    // strip.
                    TreatmentObject.BitmapManagedCommandInvoker_StatusStrip = ffc.StatusStrip;
                    // Local hour 0–11 picks the plain icon; 12–23 picks the framed one.
                    ffc.Icon = DateTime.Now.Hour < 12 ? Icons.PreDef.GafChromic : Icons.PreDef.GafChromicFramed;
                    ffc.AutoSaveConfig = false;
                    ffc.AutoSaveUnitSys = true;
                    ffc.BackColor = BackColor;
                    ffc.ForeColor = ForeColor;
                    ffc.AskBeforeExiting = true;
                    ffc.Text = ApplicationName;
                    ffc.Name = ApplicationName;
                    // Restored size is 90% of the primary screen's width and 95% of its height,
                    // for example 1728 x 1026 on a 1920 x 1080 screen. The form still opens
                    // maximized.
                    ffc.Size = new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.9F), (int)(Screen.PrimaryScreen.Bounds.Height * 0.95F));
                    ffc.WindowState = FormWindowState.Maximized;
                }
            }
            catch (Exception te) { coll.ExceptionRequest(te); }

            // ffc stays null only when building the form threw. The collected exceptions are then
            // listed and Main exits without a message loop.
            if (ffc == null)
            {
                MessageBox.Show("Unable to instantiate Windows form." + (coll.Exceptions_Length > 0 ? "\nExceptions:\n" + coll.Exceptions.ToStringValue() : string.Empty));
                return;
            }
            try
            {
                AboutDialog adlg = new AboutDialog() { SizeAutoAdapt = true };
                adlg.AboutControl.BannerImage = StartUpBanner;
                // Keeps the About control's width and makes its height three times the banner
                // bitmap's height.
                adlg.AboutControl.Size = new Size(
                    adlg.AboutControl.Size.Width, (adlg.AboutControl.BannerImage as Bitmap).Height * 3
                    );
                // The text is rebuilt on each activation, so memory, control count and license
                // details are current every time the dialog opens.
                adlg.Activated += (ss, ee) =>
                {
                    adlg.AboutControl.Text = AboutText;
                };
                ffc.AboutDialog = adlg;
                // The splash stays up until the main form loads. The status label then shows the
                // argument, if one was given.
                ffc.Load += (sender, e) =>
                {
                    SplashDialog.CloseDialog();
                    if (args.Length > 0)
                        ffc.StatusLabel_Text = "argument line = " + commandLineArg1;
                };
                ffc.CenterToScreen();
            }
            catch (Exception te) { coll.ExceptionRequest(te); }
            // Reports each collected exception with a 1-based index, in the order it was
            // collected.
            if (coll.Exceptions_Length > 0 && ffc != null)
                coll.Exceptions.Iterate((exx, ix) =>
                {
                    ffc.StatusLabel_Text = ("Initialization exception " + (ix + 1) + ": " + exx.ToStringValue() + ".");
                });
            // The argument is used only if it names an existing file; otherwise it is ignored. The
            // file extension picks the loader: a treatment case file is opened by name, a
            // treatment object file is deserialized and wrapped in a new case, and a bitmap
            // extension (primary or alternative) becomes a one-image image-only object. Without an
            // argument, or in safe mode, HandleBasicMode applies the selected startup mode
            // instead.
            if (commandLineArg1 != null && !safeMode)
            {
                try
                {
                    if (File.Exists(commandLineArg1))
                    {
                        String ext = Path.GetExtension(commandLineArg1);
                        IPathManager ipmB = FileDialogs.PathManagerBitmap;
                        // Extensions are compared with plain string equality, so a difference in
                        // letter case fails the match.
                        if (ext == FileDialogsFilmQa.PathManagerTreatmentCase.Ext)
                            cont.TreatmentCase_AssignAtLoad_FileName = commandLineArg1;
                        else if (ext == FileDialogsFilmQa.PathManagerTreatmentObject.Ext)
                        {
                            ITreatmentObject tc = RecurSerializable.DeserializeFromFile(commandLineArg1) as ITreatmentObject;
                            cont.TreatmentCase_AssignAtLoad = new TreatmentCase(tc);
                        }
                        else if (ipmB.Ext == ext || ipmB.ExtAlternative.IndexOf(ext) >= 0)
                        {
                            BitmapManaged bmt = BitmapManaged.New();
                            // If no registered handler matches the extension, the fallback builds
                            // the bitmap straight from the path and names it after the file.
                            IFileHandler<BasicsWinCtrl.BitmapManaged> bh = BitmapManagedFileHandlerColl.FileExtensionToFileHandler(ext, true, false);
                            if (bh != null)
                            {
                                BitmapManaged bm = bh.Reader(commandLineArg1);
                                bmt.AssignFrom(bm);
                                bmt.Name = bm.Name;
                            }
                            else
                            {
                                bmt = BitmapManaged.New(commandLineArg1, Path.GetFileNameWithoutExtension(commandLineArg1));
                            }
                            TreatmentObject_ImageOnlyMultipleBitmap to = new TreatmentObject_ImageOnlyMultipleBitmap();
                            to.AddBitmapManagedArray(new BitmapManaged[] { bmt });
                            cont.TreatmentCase_AssignAtLoad = new TreatmentCase(to);
                        }
                    }
                }
                catch (Exception te)
                {
                    // A failure while loading the argument does not stop startup; the main form
                    // opens empty with the error on the status label.
                    ffc.StatusLabel_Text = ("Unable to process file name argument '" + commandLineArg1 + "'.\n" + te.ToStringValue());
                }
            }
            else
                HandleBasicMode(cont);
            ffc.StatusLabel_Text = (safeMode ? "SafeMode" : "To start in safe mode press Ctrl key at start up.");
            // In safe mode the form does not load its default ini file, so a stored configuration
            // that breaks startup can be bypassed.
            if (safeMode) ffc.AutoLoadIniFileDefault = false;

            Run(ffc);
        }
        /// <summary>
        /// Startup mode chosen in AskSelectionMode; Main and HandleBasicMode branch on it
        /// afterwards.
        /// </summary>
        private static StartupMode _selectionResult;
        /// <summary>
        /// Detaches the update handler and runs the message loop for the given form. Any exception
        /// escaping the loop is appended, with the class name and a timestamp, to
        /// ApplicationException.txt in the current directory, and then the method returns, ending
        /// the program.
        /// </summary>
        private static void Run(System.Windows.Forms.Form mainForm)
        {
            try
            {
                AutoUpdater.CheckForUpdateEvent -= AutoUpdaterOnCheckForUpdateEvent;
                Application.Run(mainForm);
            }
            catch (Exception e)
            {
                StreamWriter sw = new StreamWriter("ApplicationException.txt", true);
                sw.WriteLine(typeof(FilmQaPro).FullName + " " + DateTime.Now.ToLongTimeString() + " " + DateTime.Now.ToLongDateString());
                sw.WriteLine("Exception: ");
                sw.WriteLine(e.ToStringValue());
                sw.Close();
            }
        }

        /// <summary>
        /// Turns the stored startup mode into what the container loads. Every analysis mode sets a
        /// treatment object type and jumps to the ExpertMode case, which creates a case holding one
        /// object of that type. ExpertMode, PointDose and OpenCaseMode leave objectType null, so
        /// nothing is assigned for them.
        /// </summary>
        private static void HandleBasicMode(TreatmentObjectContainerWinCtrl container)
        {
            Type objectType = null;

            switch (_selectionResult)
            {
                case StartupMode.Cancel:
                    return;
                case StartupMode.DoseMapComparison:
                    objectType = typeof(TreatmentObject_DoseToPlanComparison);
                    goto case StartupMode.ExpertMode;

                case StartupMode.StarShot:
                    objectType = typeof(TreatmentObject_StarShotMultipleBitmap);
                    goto case StartupMode.ExpertMode;

                case StartupMode.MLCPicketFence:
                    objectType = typeof(TreatmentObject_PicketFence);
                    goto case StartupMode.ExpertMode;

                case StartupMode.FlattnessSymetry:
                    objectType = typeof(TreatmentObject_FlatnessSymmetryMultipleBitmap);
                    goto case StartupMode.ExpertMode;
                case StartupMode.ImageOnly:
                    objectType = typeof(TreatmentObject_ImageOnlyMultipleBitmap);
                    goto case StartupMode.ExpertMode;
                case StartupMode.lateralCorrection:
                    objectType = typeof(TreatmentObject_MultipleStripLateralCorrectionCalibration);
                    goto case StartupMode.ExpertMode;

                // Opens the recently used case whose path the start form left in
                // BaseControl.openFileAt. If that file is gone, the splash is closed first so the
                // error box is not hidden behind it.
                case StartupMode.OpenCaseMode:
                    if (File.Exists(BaseControl.openFileAt))
                        TreatmentObjectContainerWinCtrl.TreatmentCase_Access(BaseControl.openFileAt, container);
                    else
                    {
                        SplashDialog.CloseDialog();
                        MessageBox.Show("The file could not be reached. It might have been relocated or deleted.", "File Not Found!",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    goto case StartupMode.ExpertMode;

                // An unhandled enum value throws here. Main calls this method outside any try
                // block, so the exception leaves Main.
                default:
                    throw new ArgumentOutOfRangeException();

                case StartupMode.ExpertMode:
                case StartupMode.PointDose:
                    if (objectType != null)
                    {
                        TreatmentCase tmpTC = new TreatmentCase();
                        tmpTC.TObjAdd(objectType);
                        container.TreatmentCase_AssignAtLoad = tmpTC;
                    }
                    return;
            }
        }

        /// <summary>
        /// Shows the modal start form with the most recently used cases. The splash is closed first
        /// so it does not cover the form and reopened afterwards unless the user cancelled. The
        /// result is stored in _selectionResult and published to BaseControl.StartupMode.
        /// </summary>
        private static void AskSelectionMode()
        {
            // TopMost brings the form to the front above the other windows; Form_Shown clears it
            // once shown so it does not stay above other windows.
            StartupForm startForm = new StartupForm()
            {
                BackColor = ColorEbtLight,
                ForeColor = SystemColors.WindowText,
                TopMost = true,
                recentCases = TreatmentObjectContainerWinCtrl.getMostRecentlyUsedCases(),
                recentDidSet = true,
            };
            startForm.Shown += Form_Shown;
            SplashDialog.CloseDialog();
            _selectionResult = startForm.GetSelection();
            if (_selectionResult != StartupMode.Cancel)
                SplashDialog.StartDialog(FilmQaPro.StartUpBanner);

            BaseControl.StartupMode = _selectionResult;
        }

        public static void Form_Shown(object sender, EventArgs e)
        {
            (sender as StartupForm).TopMost = false;
        }
        /// <summary>
        /// Null arguments mean the update server could not be reached. If an update is available
        /// and the user accepts it and the download succeeds, every other process with this
        /// process's name is killed, then the current one. A failed download shows its exception
        /// message.
        /// </summary>
        private static void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
        {
            if (args != null)
            {
                if (args.IsUpdateAvailable)
                {
                    DialogResult dialogResult =
                        MessageBox.Show(
                            $@"There is a newer version {args.CurrentVersion} available. You are currently using version {
                                    args
                                        .InstalledVersion
                                }. Would you like to update the application now?", @"Update Available",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Asterisk);

                    if (dialogResult.Equals(DialogResult.Yes))
                    {
                        try
                        {
                            if (AutoUpdater.DownloadUpdate(args))
                            {
                                Process currProc = Process.GetCurrentProcess();
                                Process.GetProcessesByName(currProc.ProcessName).Where(t => t.Id != currProc.Id).ToList().ForEach(t => t.Kill());
                                currProc.Kill();
                            }
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message, exception.GetType().ToString(), MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show(
                    @"FilmQA Pro attempted to check for an update but there is a problem reaching the update server. Please check your internet connection and try again later.",
                    @"Update check failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region Startup form
        private static Color ColorEbt = Color.FromArgb(205, 190, 85);
        /// <summary>
        /// Light background used by the license dialogs, the start form and the main form.
        /// </summary>
        private static Color ColorEbtLight = Color.FromArgb(216, 227, 237);
        private static Color ColorEbtDark = Color.FromArgb(174, 158, 70);
        #endregion Startup form
    }
}
