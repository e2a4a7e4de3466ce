using System;
using System.Collections.Generic;
using Basics;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// A treatment case: the treatment objects worked on together, saved to and opened from one
    /// file (<see cref="FileDialogsFilmQa.PathManagerTreatmentCase"/>).
    /// </summary>
    public class TreatmentCase : IRecurSerializable
    {
        private const int ClassVersion = 0;

        public TreatmentCase() { }

        /// <summary>A case holding one treatment object.</summary>
        public TreatmentCase(ITreatmentObject TreatmentObject) : this()
        {
            if (TreatmentObject != null) TObjs_.Add(TreatmentObject);
        }

        #region serialization

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0, ClassVersion);
            info.AddValue(prefix + 1, TObjs_.Count);
            for (int i = 0; i < TObjs_.Count; i++)
                info.AddValue(prefix + 2 + "_" + i, TObjs_[i]);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0);
            int n = info.GetInt32(prefix + 1);
            TObjs_.Clear();
            for (int i = 0; i < n; i++)
            {
                ITreatmentObject to = info.GetValue(prefix + 2 + "_" + i, typeof(ITreatmentObject)) as ITreatmentObject;
                if (to != null) TObjs_.Add(to);
            }
        }

        #endregion

        private readonly List<ITreatmentObject> TObjs_ = new List<ITreatmentObject>();
        /// <summary>The treatment objects of the case, in the order of their tabs.</summary>
        public ITreatmentObject[] TObjs { get { return TObjs_.ToArray(); } }

        /// <summary>Adds a new treatment object of the given type (it needs a parameterless constructor).</summary>
        public ITreatmentObject TObjAdd(Type TObjType)
        {
            ITreatmentObject to = (ITreatmentObject)Activator.CreateInstance(TObjType);
            TObjs_.Add(to);
            return to;
        }

        /// <summary>The file the case was opened from or saved to last; null for a new case.</summary>
        public string FileName { get; set; }

        /// <summary>Saves the case to a file.</summary>
        public void Save(string FileName)
        {
            RecurSerializable.SerializeToFile(FileName, this);
            this.FileName = FileName;
        }

        /// <summary>Opens a case file.</summary>
        public static TreatmentCase Open(string FileName)
        {
            TreatmentCase tc = RecurSerializable.DeserializeFromFile(FileName) as TreatmentCase;
            if (tc == null) throw new Exception("TreatmentCase.Open: File '" + FileName + "' holds no treatment case.");
            tc.FileName = FileName;
            return tc;
        }
    }
}
