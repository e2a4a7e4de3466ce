using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.IO;
using Basics;

namespace BasicsWinCtrl
  {
  /// <summary>Handlers will be added here</summary>
  public class UnitNumberProfileFileHandlerColl
    {
    /// <summary>Version of the streamed data</summary>
    private const int ClassVersion = 0;


    /// <summary>Raised when the handled types have changed.</summary>
    public static event EventHandler HandlerTypesChanged;

    /// <summary>Accesses the type list used by file handlers</summary>
    public static ArrayReadOnlyScalar<Type> HandlerTypes
      {
      get { return HandlerTypes_; }
      set
        {
        if (value == null)
          value = new ArrayReadOnlyScalar<Type>(Array.Empty<Type>());
        // Only types implementing IFileHandler<IUnitNumberProfile> are kept; other types in the
        // assigned list are dropped silently. A null value becomes an empty list, so HandlerTypes_
        // is never null.
        HandlerTypes_ = (~value).
          Filter(delegate (Type tx) { return typeof(IFileHandler<IUnitNumberProfile>).IsAssignableFrom(tx); });

        // The alternative extension list of the profile path manager is rebuilt from scratch, so
        // it always mirrors HandlerTypes_ in its order.
        IPathManager pm = FileDialogs.PathManagerUnitNumberProfile;
        pm.ExtAlternativeClear();
        HandlerTypes_.Iterate(delegate (Type tx)
          {
          // Only the first declared extension of a type goes into the path manager; a type without
          // a FileExtension attribute gets no entry but is still registered below.
          string[] se = FileExtensionAttribute.GetExtensions(tx);
          if (se.LengthSafe() > 0)
            pm.ExtAlternativeAdd(se[0], tx.DisplayName());
          // Each assignment creates a new instance of every handler type and registers it, so the
          // type needs a constructor that New can call.
          FileHandlerColl.AddToKnown<IUnitNumberProfile>(tx.New() as IFileHandler<IUnitNumberProfile>);
          });
        // Subscribers are notified after the extensions and known handlers are updated, so they
        // see the new state.
        if(HandlerTypesChanged != null)
          HandlerTypesChanged(typeof(UnitNumberProfileFileHandlerColl), EventArgs.Empty);
        }
      }

    /// <summary>Default types for default handlers</summary>
    public static Type[] HandlerTypesDefault
      {
      get
        {
        return new Type[] {
          typeof(UnitNumberProfileFileHandlerCsv),
          typeof(UnitNumberProfileFileHandlerPinnDose),
          typeof(UnitNumberProfileFileHandlerMephystoMcc)
          };
        }
      }

    /// <summary>Types for default handlers</summary>
    private static Type[] HandlerTypes_ = HandlerTypesDefault.CloneSmart();

    /// <summary>Registers the default handlers</summary>
    static UnitNumberProfileFileHandlerColl()
      { HandlerTypes = HandlerTypesDefault; }

    /// <summary>Adds HandlerType at end of current types</summary>
    public static void HandlerTypes_Append(params Type[] HandlerType)
      { HandlerTypes = (~HandlerTypes).Append(HandlerType); }

    /// <summary>Inserts HandlerTypes at a specific position</summary>
    public static void HandlerTypes_Insert(int pos, params Type[] HandlerType)
      {
      List<Type> lo = new List<Type>(~ HandlerTypes);
      // pos must lie between 0 and the current count, else InsertRange throws and the list stays
      // unchanged.
      lo.InsertRange(pos, HandlerType);
      HandlerTypes = lo.ToArray();
      }

    /// <summary>Returns file extensions assigned to type</summary>
    public static string[] FileExtensionFromType(Type Type)
      {
      // A type may carry several FileExtension attributes; their extensions are merged into one
      // list with duplicates removed.
      return Type.Attribute<FileExtensionAttribute>().Convert(
        delegate (FileExtensionAttribute feax) { return feax.FileExtension; } ).Merge().RemoveDoublets();
      } // static public string[] FileExtensionFromType(Type Type)

    /// <summary>Translates extension into file type</summary>
    public static Type[] FileExtensionToType(string FileExtension)
      {
      // A leading dot is removed, so ".csv" and "csv" give the same result. The comparison below
      // ignores case, so "CSV" matches as well.
      if (FileExtension.StartsWith("."))
        FileExtension = FileExtension.Substring(1);
      // Lookup...
      return HandlerTypes_.Filter(
        delegate (Type tx) { return FileExtensionFromType(tx).IndexOfFirst(sx => string.Compare(FileExtension, sx, true) == 0) >= 0; });
      } // static public Type[] FileExtensionToType(string FileExtension)

    /// <summary>Translates extension into file type</summary>
    public static Type[] FileExtensionToType(string FileExtension, bool WithReader, bool WithWriter)
      {
      Type[] lt = FileExtensionToType(FileExtension);
      // WithReader keeps only types without the reader-not-implemented attribute, and WithWriter
      // only those without the writer-not-implemented attribute. Both flags false means no filter.
      if (WithReader)
        lt = lt.Filter(delegate (Type tx) { return !tx.AttributeAssigned<FileHandlerReaderNotImplementedAttribute>(); });
      if (WithWriter)
        lt = lt.Filter(delegate (Type tx) { return !tx.AttributeAssigned<FileHandlerWriterNotImplementedAttribute>(); });
      return lt;
      } // static public Type[] FileExtensionToType(string FileExtension, bool WithReader, bool WithWriter)

    /// <summary>Returns instance of a file handle inspecting the extension</summary>
    public static IFileHandler<IUnitNumberProfile> FileExtensionToFileHandler(string FileExtension, bool WithReader, bool WithWriter)
      {
      Type[] lt = FileExtensionToType(FileExtension, WithReader, WithWriter);
      // The first matching type wins and a new instance is made on each call; null is returned
      // when no type matches.
      return lt.LengthSafe() == 0 ? null : lt[0].New() as IFileHandler<IUnitNumberProfile>;
      } // static public IFileHandler<IUnitNumberProfile> FileExtensionToFileHandler(string FileExtension, bool WithReader, bool WithWriter)

    /// <summary>Returns instance of a file handle inspecting the extension</summary>
    public static IFileHandler<IUnitNumberProfile> FileExtensionToFileHandler(string FileExtension)
      {
      Type[] lt = FileExtensionToType(FileExtension, false, false);
      return lt.LengthSafe() == 0 ? null : lt[0].New() as IFileHandler<IUnitNumberProfile>;
      } // static public IFileHandler<IUnitNumberProfile> FileExtensionToFileHandler(string FileExtension)

    /// <summary>Returns file extensions assigned to all types in an array</summary>
    public static string[] FileExtensions(Type[] HandlerTypes)
      {
      return HandlerTypes.Convert(delegate (Type tx) {
        return FileExtensionFromType(tx); } ).Merge().RemoveDoublets();
      }

    /// <summary>Uniques, sorted list of all type file extensions</summary>
    public static string[] HandlerTypeFileExtensions
      { get { return FileExtensions(HandlerTypes_); } }

    /// <summary>Called by all users of UnitNumberProfileFileHandlerColl</summary>
    public static void GetObjectDataStatic(string prefix, ISerializationInfo info, IStreamingContext context)
      {
      prefix += "_";
      bool lauto = TypeDialog_ == null;
      // The version is stored under the key prefix + "_0". For the prefix "Cfg" the keys are
      // "Cfg_0" and "Cfg_1".
      info.AddValue(prefix + 0.ToString(), ClassVersion);
      info.AddValue(prefix + 1.ToString(), HandlerTypes_);
      } // static public void GetObjectDataStatic(string prefix, ISerializationInfo info, IStreamingContext context)

    /// <summary>Called by all users of UnitNumberProfileFileHandlerColl</summary>
    public static void SetObjectDataStatic(string prefix, ISerializationInfo info, IStreamingContext context)
      {
      prefix += "_";
      // The version is read but has no effect.
      int lversion = info.GetInt32(prefix + 0.ToString());
      // Assigning through the property filters the restored types, registers them again and raises
      // HandlerTypesChanged. A missing or wrongly typed value becomes null, which the setter turns
      // into an empty list.
      HandlerTypes = info.GetValue(prefix + 1.ToString(), typeof(Type[])) as Type[];
      } // static public void SetObjectDataStatic(string prefix, ISerializationInfo info, IStreamingContext context)

    /// <summary>Permission whether managed types may be written</summary>
    public static bool TypeManagementPermission_ProfileWriter = true;

    /// <summary>Instance</summary>
    private static TypeLoaderDialog TypeDialog_ = null;
    /// <summary>Instance</summary>
    public static TypeLoaderDialog TypeDialog
      {
      get
        {
        // The dialog is created once and reused, so the same window is shown on each edit.
        if (TypeDialog_ == null)
          {
          TypeDialog_ = new TypeLoaderDialog();
          TypeDialog_.Icon = Resources.Icons.PreDef.Tools1;
          TypeDialog_.TypeLoaderWinCtrl.Assemblies = new System.Reflection.Assembly[] { typeof(UnitNumberProfileFileHandlerCsv).Assembly };
          }
        // The title and acceptor are set again on every access, so changes made to them elsewhere
        // do not last.
        TypeDialog_.Text = "Profile File Handler Management";
        TypeDialog_.TypeLoaderWinCtrl.TypeAcceptor = delegate (Type tx) {
          // The dialog offers only concrete handler types; interfaces are refused even when they
          // derive from the handler interface.
          if (!typeof(IFileHandler<IUnitNumberProfile>).IsAssignableFrom(tx)) return false;
          if (tx.IsInterface) return false;
          return true;
          };
        return TypeDialog_;
        }
      }

    /// <summary>Edit handled types</summary>
    public static void TypeDialogEdit(System.Windows.Forms.Control Parent)
      {
      TypeLoaderDialog ltld = TypeDialog;
      TypeLoaderWinCtrl ltlw = ltld.TypeLoaderWinCtrl;
      // The dialog starts from a copy of the current list, so HandlerTypes_ changes only when the
      // dialog is confirmed.
      ltlw.Types = (~HandlerTypes).Convert(delegate (Type tx)
        { return new TypeLoaderWinCtrl.NamedType(tx); });

      System.Windows.Forms.FormCollection lfml = System.Windows.Forms.Application.OpenForms;
      // When any form is open, the first one is used for appearance and centring; Parent is used
      // only when no form is open.
      if (lfml.Count > 0)
        {
        ltld.CopyFrom(lfml[0]);
        ltld.CenterToForm(lfml[0]);
        }
      else
        ltld.CopyFrom(Parent);

      if (ltld.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
        Parent.Refresh();
        // Confirmed types go through the setter, so they are filtered, registered and reported to
        // subscribers.
        HandlerTypes = ltld.TypeLoaderWinCtrl.Types.Convert(
          delegate (TypeLoaderWinCtrl.NamedType ntx) { return ntx.Type; });
        if (Parent is IProgressReporter)
          (Parent as IProgressReporter).ProgressStatusRequest(HandlerTypes.Length.ToString() + " Profile File Handler types assigned.");
        }
      } // static public void TypeDialogEdit(Control Parent)

    } // public class UnitNumberProfileFileHandlerColl


  /// <summary>Support for Comma Separated Values files</summary>
  [DisplayName("Comma Separated Values")]
  [Basics.FileExtension("CSV")]
  [DisplayIconName("CSV")]
  public class UnitNumberProfileFileHandlerCsv : IFileHandler<IUnitNumberProfile>
    {
    /// <summary>Extension</summary>
    private const string Ext = ".csv";

    /// <summary>
    /// The static constructor registers one instance once the class is first used, apart from the
    /// registration done by the collection.
    /// </summary>
    static UnitNumberProfileFileHandlerCsv()
      { FileHandlerColl.AddToKnown<IUnitNumberProfile>(new UnitNumberProfileFileHandlerCsv()); }

    /// <summary>Access</summary>
    public IPathManager PathManager
      { get { return FileDialogs.PathManagerUnitNumberProfile; } }

    /// <summary>Provides the method for reading</summary>
    public FileReader<IUnitNumberProfile> Reader
      { get { return Read; } }

    /// <summary>Provides the method for writing</summary>
    public FileWriter<IUnitNumberProfile> Writer
      { get { return Write; } }

    /// <summary>List separator of the current culture</summary>
    private static string Hyphen
      { get { return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator; } }

    /// <summary>Reads profile from file</summary>
    public IUnitNumberProfile Read(string FileName)
      {
      // The extension test ignores case, so "a.CSV" is kept as it is, while "a.txt" becomes
      // "a.txt.csv".
      if (Path.GetExtension(FileName).ToLower() != Ext)
        FileName += Ext;
      System.IO.TextReader ltr = new System.IO.StreamReader(FileName);
      string ls = ltr.ReadToEnd();
      ltr.Dispose();
      // The culture's list separator splits the fields, so a file written under one culture may
      // not read back under a culture with a different separator.
      return UnitNumberProfile.FromCSV(ls, Hyphen, UnitSystem.Default);
      } // public IUnitNumberProfile Read(string FileName)

    /// <summary>Writes profile to file</summary>
    public void Write(IUnitNumberProfile UnitNumberProfile, string FileName)
      {
      if (Path.GetExtension(FileName).ToLower() != Ext)
        FileName += Ext;
      System.IO.TextWriter ltr = new System.IO.StreamWriter(FileName);
      ltr.WriteLine(BasicsWinCtrl.UnitNumberProfile.ToCSV(UnitNumberProfile, Hyphen, UnitSystem.Default));
      ltr.Flush();
      ltr.Dispose();
      } // public void Write(IUnitNumberProfile UnitNumberProfile, string FileName)

    } // public class UnitNumberProfileFileHandlerCsv : IFileHandler<IUnitNumberProfile>


  /// <summary>Support for Mephysto mcc files</summary>
  [DisplayName("Mephysto PTW Profile")]
  [Basics.FileExtension("mcc")]
  [DisplayIconName("PTW")]
  public class UnitNumberProfileFileHandlerMephystoMcc : IFileHandler<IUnitNumberProfile>
    {
    #region Keywords
    /// <summary>Keyword for beginning the file</summary>
    private const string Key_File_Start = "BEGIN_SCAN_DATA";
    /// <summary>Keyword for ending the file</summary>
    private const string Key_File_End = "END_SCAN_DATA";
    /// <summary>Keyword for beginning a scan</summary>
    private const string Key_Scan_Start = "BEGIN_SCAN";
    /// <summary>Keyword for ending the scan</summary>
    private const string Key_Scan_End = "END_SCAN";
    /// <summary>Keyword for start data</summary>
    private const string Key_Data_Start = "BEGIN_DATA";
    /// <summary>Keyword for end data</summary>
    private const string Key_Data_End = "END_DATA";
    /// <summary>Data unit</summary>
    private const string Key_Data_Unit = "MEAS_UNIT";
    /// <summary>Data X value</summary>
    private const string Key_Data_X = "SCAN_OFFAXIS_INPLANE";
    /// <summary>Measurement unit</summary>
    private const string Key_Data_Unit_NotAssigned = "A.U.";
    #endregion

    /// <summary>Extension</summary>
    private const string Ext = ".mcc";

    static UnitNumberProfileFileHandlerMephystoMcc()
      { FileHandlerColl.AddToKnown<IUnitNumberProfile>(new UnitNumberProfileFileHandlerMephystoMcc()); }

    /// <summary>Access</summary>
    public IPathManager PathManager
      { get { return FileDialogs.PathManagerUnitNumberProfile; } }

    /// <summary>Provides the method for reading</summary>
    public FileReader<IUnitNumberProfile> Reader
      { get { return null; } }

    /// <summary>Provides the method for writing</summary>
    public FileWriter<IUnitNumberProfile> Writer
      { get { return Write; } }

    /// <summary>List separator of the current culture</summary>
    private static string Hyphen
      { get { return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator; } }

    /// <summary>
    /// These length casts are prepared when the class is first used.
    /// </summary>
    private static IUnit unit_Length = Unit.Length;
    private static IUnitCast uc_Length_in = Unit.Length["in"];
    private static IUnitCast uc_Length_mm = Unit.Length["mm"];

    /// <summary>Reads file; no profile is returned</summary>
    public IUnitNumberProfile Read(string FileName)
      {
      if (Path.GetExtension(FileName).ToLower() != Ext)
        FileName += Ext;
      System.IO.TextReader ltr = new System.IO.StreamReader(FileName);
      string ls = ltr.ReadToEnd();
      ltr.Dispose();
      // The file is read but not parsed, and null is always returned.
      return null;
      } // public IUnitNumberProfile Read(string FileName)

    /// <summary>Writes profile to file</summary>
    public void Write(IUnitNumberProfile UnitNumberProfile, string FileName)
      {
      if (Path.GetExtension(FileName).ToLower() != Ext)
        FileName += Ext;
      // A null profile gives zero scans, so only the file start and end keywords and the two date
      // lines are written.
      int li = UnitNumberProfile == null ? 0 : UnitNumberProfile.Points.LengthSafe();
      // X is written in cm only when its unit is a length; otherwise the value stays in SI units
      // with no conversion.
      IUnitCast ucx = UnitNumberProfile != null && UnitId.Length.SameAs(UnitNumberProfile.UnitIdX) ? Unit.Length["cm"] : UnitId.None.SI;
      // Y is written in the standard dose unit of the default unit system only when it is an
      // absorbed dose; otherwise it stays in SI. The chosen unit name is also written as
      // MEAS_UNIT.
      IUnitCast ucy = UnitNumberProfile != null && UnitId.RadiationAbsorbedDose.SameAs(UnitNumberProfile.UnitIdY) ?
        UnitSystem.Default[UnitNumberProfile.UnitIdY].Standard : UnitId.None.SI;

      System.IO.TextWriter ltr = new System.IO.StreamWriter(FileName);
      try
        {
        ltr.WriteLine(Key_File_Start);
        // The date text comes from the current culture, so month names depend on the language
        // setting.
        ltr.WriteLine("FILE_CREATION_DATE=" + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"));
        ltr.WriteLine("LAST_MODIFIED=" + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"));
        string ls = "";
        string ls1 = "    ";
        string ls2 = "        ";
        string lss = ls;
        // Each entry of Points becomes one scan, numbered from 1. Every scan carries the same
        // fixed header values.
        for (int lu = 0; lu < li; ++lu)
          {
          lss = ls;
          ltr.WriteLine(lss + "BEGIN_SCAN  " + (lu + 1).ToString());
          lss = ls1;
          ltr.WriteLine(lss + "SCAN_CURVETYPE=PDD");
          ltr.WriteLine(lss + "SCAN_OFFAXIS_INPLANE=0.00");
          ltr.WriteLine(lss + "SCAN_OFFAXIS_CROSSPLANE=0.00");
          ltr.WriteLine(lss + "SCAN_ANGLE=0.00");
          ltr.WriteLine(lss + "SCAN_DIAGONAL=NOT_DIAGONAL");
          ltr.WriteLine(lss + "SCAN_DIRECTION=NEGATIVE");
          ltr.WriteLine(lss + "MEAS_PRESET=REFERENCE_DOSEMETER");
          ltr.WriteLine(lss + "MEAS_TIME=0.700");
          ltr.WriteLine(lss + "MEAS_UNIT=" + ucy.ShortName);
          ltr.WriteLine(lss + "CORRECTION_FACTOR=1.0000");
          ltr.WriteLine(lss + "CORRECTIONS=SMOOTHED_CORR;CAX_CORR;");
          ltr.WriteLine(lss + Key_Data_Start);
          lss = ls2;
          PointDbl[] lpdl = UnitNumberProfile.Points[lu];
          int lj = lpdl.LengthSafe();
          // Each data line holds X and Y in the chosen units, separated by three spaces, in the
          // format given by each unit cast.
          for (int lt = 0; lt < lj; ++lt)
            ltr.WriteLine(lss + ucx.FromSI(lpdl[lt].X).ToString(ucx.Format) + "   " + ucy.FromSI(lpdl[lt].Y).ToString(ucy.Format));
          lss = ls1;
          ltr.WriteLine(lss + Key_Data_End);
          lss = ls;
          ltr.WriteLine(lss + "END_SCAN  " + (lu + 1).ToString());
          }
        ltr.WriteLine(Key_File_End);
        }
      finally
        {
        // Flush and Dispose also run when a write fails, so a partial file can remain on disk.
        ltr.Flush();
        ltr.Dispose();
        }
      }

    } // public class UnitNumberProfileFileHandlerMephystoMcc : IFileHandler<IUnitNumberProfile>


  /// <summary>Support for Pinnacle XYProfile.dat files</summary>
  [DisplayName("Pinnacle Profile")]
  [Basics.FileExtension("DAT")]
  [DisplayIconName("PhillipsPinnacle")]
  public class UnitNumberProfileFileHandlerPinnDose : IFileHandler<IUnitNumberProfile>
    {
    /// <summary>Extension</summary>
    private const string Ext = ".dat";

    static UnitNumberProfileFileHandlerPinnDose()
      { FileHandlerColl.AddToKnown<IUnitNumberProfile>(new UnitNumberProfileFileHandlerPinnDose()); }

    /// <summary>Access</summary>
    public IPathManager PathManager
      { get { return FileDialogs.PathManagerUnitNumberProfile; } }

    /// <summary>Provides the method for reading</summary>
    public FileReader<IUnitNumberProfile> Reader
      { get { return null; } }

    /// <summary>Provides the method for writing</summary>
    public FileWriter<IUnitNumberProfile> Writer
      { get { return Write; } }

    /// <summary>List separator of the current culture</summary>
    private static string Hyphen
      { get { return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator; } }

    /// <summary>Reads file; no profile is returned</summary>
    public IUnitNumberProfile Read(string FileName)
      {
      if (Path.GetExtension(FileName).ToLower() != Ext)
        FileName += Ext;
      System.IO.TextReader ltr = new System.IO.StreamReader(FileName);
      string ls = ltr.ReadToEnd();
      ltr.Dispose();
      return null;
      } // public IUnitNumberProfile Read(string FileName)

    /// <summary>Writes profile to file</summary>
    public void Write(IUnitNumberProfile UnitNumberProfile, string FileName)
      {
      if (Path.GetExtension(FileName).ToLower() != Ext)
        FileName += Ext;
      int li = UnitNumberProfile == null ? 0 : UnitNumberProfile.Points.LengthSafe();
      IUnitCast ucx = UnitNumberProfile != null && UnitId.Length.SameAs(UnitNumberProfile.UnitIdX) ? Unit.Length["cm"] : UnitId.None.SI;
      IUnitCast ucy = UnitNumberProfile != null && UnitId.RadiationAbsorbedDose.SameAs(UnitNumberProfile.UnitIdY) ?
        UnitSystem.Default[UnitNumberProfile.UnitIdY].Standard : UnitId.None.SI;

      System.IO.TextWriter ltr = new System.IO.StreamWriter(FileName);
      try
        {
        // The header is a fixed label, then two lines of zeros, then the number of profiles.
        ltr.WriteLine("PinnDoseProfile");
        ltr.WriteLine("0 0");
        ltr.WriteLine("0 0 0 0");
        ltr.WriteLine(li);
        for (int lu = 0; lu < li; ++lu)
          {
          PointDbl[] lpdl = UnitNumberProfile.Points[lu];
          int lj = lpdl.LengthSafe();
          // The second number is the zero-based profile index in 0.00 format; the third profile,
          // for example, gets "XProfile 0.00 2.00".
          ltr.WriteLine("XProfile 0.00 " + lu.ToString("0.00"));
          // The point count comes before the points of each profile; an empty profile writes 0 and
          // no point lines.
          ltr.WriteLine(lj);
          for (int lt = 0; lt < lj; ++ lt)
            ltr.WriteLine(ucx.FromSI(lpdl[lt].X).ToString(ucx.Format) + " " + ucy.FromSI(lpdl[lt].Y).ToString(ucy.Format));
          }
        }
      finally
        {
        ltr.Flush();
        ltr.Dispose();
        }
      }

    } // public class UnitNumberProfileFileHandlerPinnDose : IFileHandler<IUnitNumberProfile>

  } // namespace BasicsWinCtrl
