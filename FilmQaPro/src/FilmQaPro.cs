namespace FilmQaPro
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using AutoUpdaterDotNET;
    using Basics;
    using BasicsWinCtrl;
    using FilmQaWinCtrl;

    public sealed partial class FilmQaPro
    {
        /// <summary>
        /// Private constructor: the class is used only through its static members.
        /// </summary>
        private FilmQaPro() { }
        /// <summary>
        /// Read by the About dialog each time it is activated, so every value is computed fresh on
        /// each read.
        /// </summary>
        public static String AboutText
        {
            get
            {
                String ret = String.Empty;
                try
                {
                    ret = "Copy right:\r\nThis computer program is protected by copyright law and international treaties. \r\n"
                        + "Unauthorised reproduction or distribution of this program, or any portion of it, "
                        + "may result in severe civil and criminal penalties, and violators will be prosecuted to the maximum extent possible under the law."
                        + "\r\n\r\nDisclaimer:\r\n" + BasicsWinCtrl.AboutWinCtrl.Disclaimer("Dorbelia")
                        + "\r\nSee End User License Agreement (EULA) for details, copy available in '" + ApplicationName + "' application folder.";
                    // The owner line appears only when the license provider reports a non-empty
                    // description.
                    if (BaseLicenseProvider.LicOwnerDescription.Length > 0)
                        ret += "\r\n\r\nLicensed to '" + BaseLicenseProvider.LicOwnerDescription + "'";

                    try
                    {
                        // LicenseManager.Validate throws when no valid license is granted; the
                        // inner catch then appends the exception instead of the key details. A
                        // result that is not a BaseLicense skips the details silently.
                        BaseLicense licDetail = LicenseManager.Validate(typeof(Verify_License), new Verify_License()) as BaseLicense;
                        ret += nl;
                        if (licDetail != null)
                        {
                            // Each '|'-separated owner key part is parsed as a Guid and shown as a
                            // derived key. At the first part that is not a Guid, "none" is
                            // appended and the loop stops: "g1|x" lists one key followed by
                            // "none".
                            String[] lic = licDetail.OwnerKey.Split('|');
                            ret += "License ids: ";
                            for (int q = 0; q < lic.Length; q++)
                            {
                                try { ret += "\r\n  " + RecurSerializable.GuidToDerivedKey(new Guid(lic[q])); }
                                catch { ret += "none"; break; }
                            }
                            // Worker keys may be separated by '|' or ',', and empty parts are
                            // dropped; a blank key lists "N/A".
                            lic = licDetail.WorkerKey.IsNullOrTrimmedEmpty() ? new String[0] : licDetail.WorkerKey.Split(new char[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries);
                            ret += "\r\nWorker ids: ";
                            if (lic.Length > 0)
                            {
                                for (int q = 0; q < lic.Length; q++)
                                {
                                    try { ret += "\r\n  " + RecurSerializable.GuidToDerivedKey(new Guid(lic[q])); }
                                    catch { ret += "none"; break; }
                                }
                            }
                            else
                                ret += "\r\n  N/A";
                            ret += "\r\nRenewal due: " + licDetail.Expiration.ToShortDateString();
                            // DateTime.MaxValue marks a license without an update limit and is
                            // shown as "N/A".
                            ret += "\r\nLast possible update: " + (licDetail.LastUpdate != DateTime.MaxValue ? licDetail.LastUpdate.ToShortDateString() : "N/A");
                        }
                    }
                    catch (Exception te)
                    {
                        ret += nl + te.ToString(nl, 20, true);
                    }
                    ret += "\r\nHost: " + Environment.UserDomainName + @"\" + Environment.UserName + "  @  " + Environment.MachineName;

                    Assembly mainAssembly = typeof(FilmQaPro).Assembly;
                    // The file time of the first module's path is shown as the release date; if it
                    // cannot be read, DateTime.MinValue is shown instead.
                    String mainAssemblyPath = mainAssembly.GetModules()[0].FullyQualifiedName;
                    DateTime mainAssemblyDate;
                    try { mainAssemblyDate = File.GetLastWriteTime(mainAssemblyPath); }
                    catch { mainAssemblyDate = DateTime.MinValue; }

                    ret += "\r\n\r\nCode base: " + mainAssemblyPath;
                    ret += "\r\nRelease date: " + mainAssemblyDate.ToLongDateString();
                    ret += "\r\nVersion: " + mainAssembly.GetName().Version;

                    // Working set in bytes divided by 1048576 gives MB; for example 209715200
                    // bytes shows "200.00 MB".
                    try { ret += "\r\n\r\nMemory committed: " + (Environment.WorkingSet * 1.0 / 1048576).ToString("0.00 MB"); }
                    catch (Exception te) { ret += "\r\nMemory committed: Exception\r\n" + te.ToStringValue(); }
                    // ffc is null until Main builds the form; the catch then writes the exception
                    // in place of the count.
                    try { ret += "\r\nControls assigned: " + ffc.Controls.CountAll().ToString(); }
                    catch (Exception te) { ret += "\r\nControls assigned: Exception\r\n" + te.ToStringValue(); }
                    // Scale factor is the screen DPI over 96, for example 144 dpi gives 1.5. The
                    // applied scaling line appears only when BaseControl's scaling differs from
                    // that value.
                    System.Drawing.PointF se = new System.Drawing.PointF(BasicsWinCtrl.BaseControl.Graphics.DpiX / 96.0F, BasicsWinCtrl.BaseControl.Graphics.DpiY / 96.0F);
                    ret += "\r\nWindows scaling: " + ImageToolBase.ToStringConverter_StretchFactor(se);
                    if (!se.Subtract(BasicsWinCtrl.BaseControl.ScreeResolutionDpiScaling).IsNearEmpty())
                        ret += "\r\nApplied scaling: " + ImageToolBase.ToStringConverter_StretchFactor(BaseControl.ScreeResolutionDpiScaling);
                    ret += "\r\nIcons consumed: " + Resources.Icons.IconsRequested + "  (" + UserInterfaceItem.IconDisposedAssignment + " dsp)";

                    try
                    {
                        // Shows the types that Main registered at startup. Any failure drops the
                        // section silently.
                        if (TwainAcquisitionWinCtrl.TwainType != null)
                        {
                            ret += "\r\n\r\nTwain type: " + TwainAcquisitionWinCtrl.TwainType;
                            ret += "\r\nTwain code base: " + TwainAcquisitionWinCtrl.TwainType.Assembly.FullName;
                        }
                        else
                            ret += "\r\n\r\nTwain type: not assigned";
                    }
                    catch { }
                    try
                    {
                        if (BitmapManaged.TypeDefault != null)
                        {
                            ret += "\r\n\r\nBitmap type: " + BitmapManaged.TypeDefault;
                            ret += "\r\nBitmap code base: " + BitmapManaged.TypeDefault.Assembly.FullName;
                        }
                        else
                            ret += "\r\n\r\nBitmap type: not assigned";
                    }
                    catch { }

                    ret += "\r\n\r\nContact :";
                    ret += "\r\ne-mail: filmorders@supplier.example"
                        + "\r\nweb: http://www.supplier.example/"
                        + "\r\nmail: Film Supplies Inc., 1 Sample Road, Sampletown, USA."
                        + "\r\nphone: 000 (000) 000 0000";
                }
                catch (Exception te)
                {
                    ret += nl + te.ToString(nl, 20, true);
                }
                return ret;
            }
        }

        private const string txt_Debug = "debug";
        private const string txt_Go = "go";
        /// <summary>
        /// Line separator used in the exception text appended by the catch blocks.
        /// </summary>
        private const string nl = "\r\n";

        /// <summary>
        /// Main window, assigned once in Main and read by AboutText; null before Main builds it.
        /// </summary>
        private static FormFromControl ffc;
    }
}
