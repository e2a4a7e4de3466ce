using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Basics
{
    /// <summary>
    /// Manages the directory and the extensions of files of one kind.
    /// The default directory is the first existing one of: the locations in an environment variable,
    /// a directory beside the entry application, a directory in the shared application data, the entry application's directory.
    /// </summary>
    public class PathManager : IPathManager
    {
        /// <summary>
        /// Extensions and their descriptions, the first is the standard one.
        /// </summary>
        private List<string[]> Exts = new List<string[]>();
        /// <summary>
        /// Directory set.
        /// </summary>
        private string Directory_;
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="Name">Name of this path manager.</param>
        /// <param name="Name_EnvironmentVarariable">Name of the environment variable listing directories.</param>
        /// <param name="Directory_EntryApplication">Name of the directory beside the entry application.</param>
        /// <param name="Directory_Shared">Name of the directory in the shared application data.</param>
        public PathManager(string Name, string Name_EnvironmentVarariable, string Directory_EntryApplication, string Directory_Shared)
        {
            this.Name = Name; this.Name_EnvironmentVarariable = Name_EnvironmentVarariable;
            this.Directory_EntryApplication = Directory_EntryApplication; this.Directory_Shared = Directory_Shared;
        }
        /// <summary>
        /// Name of this path manager.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Name of the environment variable listing directories.
        /// </summary>
        public string Name_EnvironmentVarariable { get; private set; }
        /// <summary>
        /// Name of the directory beside the entry application.
        /// </summary>
        public string Directory_EntryApplication { get; private set; }
        /// <summary>
        /// Name of the directory in the shared application data.
        /// </summary>
        public string Directory_Shared { get; private set; }
        /// <summary>
        /// The standard extension, empty if none is known.
        /// </summary>
        public string Ext { get { return Exts.Count > 0 ? Exts[0][0] : string.Empty; } }
        /// <summary>
        /// More extensions.
        /// </summary>
        public string[] ExtAlternative { get { return Exts.ToArray().Convert(sax => sax[0]).Filter((sx, ix) => ix > 0); } }
        /// <summary>
        /// Adds an alternative extension (the first one added is the standard one).
        /// </summary>
        public void ExtAlternativeAdd(string Ext, string ExtDescription) { ExtAlternativeRemove(Ext); Exts.Add(new string[] { Ext, ExtDescription }); }
        /// <summary>
        /// Removes an extension.
        /// </summary>
        public void ExtAlternativeRemove(string Ext) { Exts.RemoveAll(sax => string.Compare(sax[0], Ext, true) == 0); }
        /// <summary>
        /// Removes all extensions.
        /// </summary>
        public void ExtAlternativeClear() { Exts.Clear(); }
        /// <summary>
        /// The description of an extension, null if it is not known.
        /// </summary>
        public string Description(string Ext) { string[] sa = Exts.Find(sax => string.Compare(sax[0], Ext, true) == 0); return sa == null ? null : sa[1]; }
        /// <summary>
        /// All extensions with their descriptions as file dialog filter.
        /// </summary>
        public string Filter { get { return Exts.ToArray().Convert(sax => sax[1] + " (*" + sax[0] + ")|*" + sax[0]).Append("All files (*.*)|*.*").Concat('|'); } }
        /// <summary>
        /// Directory for saving, <see cref="DirectoryDefault"/> if none was set.
        /// </summary>
        public string Directory
        {
            get { return Directory_ ?? DirectoryDefault; }
            set { if (Directory_ == value) return; Directory_ = value; if (DirectoryChange != null) DirectoryChange(this, EventArgs.Empty); }
        }
        /// <summary>
        /// The first existing of: the locations in the environment variable, the directory beside the entry application,
        /// the directory in the shared application data; else the directory of the entry application.
        /// </summary>
        public string DirectoryDefault
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                string dirEntry = System.IO.Path.GetDirectoryName(new Uri(entry.CodeBase).AbsoluteOrFilePath());
                List<string> dirs = new List<string>(EnvironmentVariable.Value2Locations(EnvironmentVariable.Get(Name_EnvironmentVarariable)));
                if (!Directory_EntryApplication.IsNullOrTrimmedEmpty()) dirs.Add(System.IO.Path.Combine(dirEntry, Directory_EntryApplication));
                if (!Directory_Shared.IsNullOrTrimmedEmpty()) dirs.Add(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Directory_Shared));
                foreach (string dir in dirs) if (System.IO.Directory.Exists(dir)) return dir;
                return dirEntry;
            }
        }
        /// <summary>
        /// Directory changed.
        /// </summary>
        public event EventHandler DirectoryChange;
        /// <summary>
        /// Full path of a file in <see cref="Directory"/>; the standard extension is applied when the name has none.
        /// </summary>
        public string Path(string FileName)
        {
            if (!System.IO.Path.HasExtension(FileName) && Ext.Length > 0) FileName += Ext;
            return System.IO.Path.Combine(Directory, FileName);
        }
    }
}
