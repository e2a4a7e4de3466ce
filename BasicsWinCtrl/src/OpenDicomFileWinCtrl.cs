/*
 * Pairs a file list restricted to .dcm files with a DICOM viewer in a split container, plus a
 * dialog that hosts the pair. Selecting a file clears the viewer, opens the file read-only, parses
 * its tags and images through a lazily created IDicom, names each image and hands the array to the
 * viewer. Most public properties and events forward straight to the selector or the viewer.
 * Serialization delegates to both children under numbered key suffixes. The dialog enables OK once
 * an image is selected or exactly one image is loaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Basics;
using BasicsWinCtrl;
using Path_ = System.IO.Path;

namespace BasicsWinCtrl
{
	public class OpenDicomFileWinCtrl : BaseControl, IRecurSerializable, IBitmapManagedArrayRef
	{
		public OpenDicomFileWinCtrl() : base()
		{
			of_FileSelector = new OpenFileWinCtrl();
			of_FileSelector.BorderStylePanel = BorderStyle.None;
			of_FileSelector.FileSearchPattern = "*.dcm";
			// Single selection matches the load handler, which reads only SelectedFile.
			of_FileSelector.SelectionMode = SelectionMode.One;

			dc_DicomViewer = new DicomWinCtrl();
			dc_DicomViewer.BorderStylePanel = BorderStyle.None;
			// The viewer's own open and clear buttons are hidden, so files reach it only through
			// the selector.
			dc_DicomViewer.ButtonsOpenFileVisible = false;
			dc_DicomViewer.ButtonsClearVisible = false;

			// The viewer goes in the first panel and the selector in the second; the context menu
			// can change the orientation later.
			sc_ViewerSelector = new SplitContainerWinCtrl(SplitContainerWinCtrl.PanelOrientation.LeftRight, dc_DicomViewer, of_FileSelector);
			Controls_Add(sc_ViewerSelector);

			// Both events resize the split container to fill the client area.
			Load += UpdateControl;
			SizeChanged += UpdateControl;

			of_FileSelector.SelectionChanged += of_FileSelector_SelectionChanged;
			of_FileSelector.ContextMenuStrip = BaseControl.ContextMenuStripNew(
				new System.ComponentModel.CancelEventHandler(of_FileSelector_ContextMenuStrip_Opening));
		}
		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{ prefix += "_";
			// Prefix "x" becomes "x_1" for the selector and "x_2" for the viewer; SetObjectData
			// uses the same numbering, so state restores into the matching child.
			of_FileSelector.GetObjectData(prefix + 1.ToString(), info, context);
			dc_DicomViewer.GetObjectData(prefix + 2.ToString(), info, context);
		}
		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{ prefix += "_";
			of_FileSelector.SetObjectData(prefix + 1.ToString(), info, context);
			dc_DicomViewer.SetObjectData(prefix + 2.ToString(), info, context);
		}
		OpenFileWinCtrl of_FileSelector;
		DicomWinCtrl dc_DicomViewer;
		SplitContainerWinCtrl sc_ViewerSelector;
		public string Path { get { return of_FileSelector.Path; } set { of_FileSelector.Path = value; } }
		/// <summary>
		/// Handlers are registered on the inner selector, not on this control.
		/// </summary>
		public event EventHandler PathChanged { add { of_FileSelector.PathChanged += value; } remove { of_FileSelector.PathChanged -= value; } }
		public bool BitmapManagedMultiSelection { get { return dc_DicomViewer.BitmapManagedMultiSelection; } set { dc_DicomViewer.BitmapManagedMultiSelection = value; } }
		public event EventHandler BitmapManagedMultiSelectionChanged { add { dc_DicomViewer.BitmapManagedMultiSelectionChanged += value; } remove { dc_DicomViewer.BitmapManagedMultiSelectionChanged -= value; } }
		public ArrayReadOnlyScalar<int> BitmapManagedSelectedIndices { get { return dc_DicomViewer.BitmapManagedSelectedIndices; } set { dc_DicomViewer.BitmapManagedSelectedIndices = value; } }
		public ArrayReadOnlyScalar<BitmapManaged> BitmapManagedArray { get { return dc_DicomViewer.BitmapManagedArray; } set { dc_DicomViewer.BitmapManagedArray = value; } }
		public event EventHandler BitmapManagedArrayChange { add { dc_DicomViewer.BitmapManagedArrayChange += value; } remove { dc_DicomViewer.BitmapManagedArrayChange -= value; } }
		public int BitmapManagedSelectedIndex { get { return dc_DicomViewer.BitmapManagedSelectedIndex; } set { dc_DicomViewer.BitmapManagedSelectedIndex = value; } }
		public event EventHandlerWithIndex BitmapChanged { add { dc_DicomViewer.BitmapChanged += value; } remove { dc_DicomViewer.BitmapChanged -= value; } }
		public event EventHandler BitmapManagedSelectedIndexChanged { add { dc_DicomViewer.BitmapManagedSelectedIndexChanged += value; } remove { dc_DicomViewer.BitmapManagedSelectedIndexChanged -= value; } }
		/// <summary>
		/// The getter reads only the viewer's name, while the setter writes both the viewer and the
		/// base control.
		/// </summary>
		public virtual string Name { get { return dc_DicomViewer.Name; } set { dc_DicomViewer.Name = value; base.Name = value; } }
		public virtual event EventHandler NameChange { add { dc_DicomViewer.NameChange += value; } remove { dc_DicomViewer.NameChange -= value; } }
		/// <summary>
		/// Maps each loaded image to its Name.
		/// </summary>
		public virtual string[] BitmapManagedArrayNameDefault { get { return (~BitmapManagedArray).Convert((BitmapManaged bmx) => bmx.Name); } }
		private IDicom Dicom
		{ get
			{ if (Dicom_ == null)
				{ Type dicomType = DicomWinCtrl.DicomType;
					// With no DicomType configured, the failure is reported and null is returned,
					// so callers must check for null. Otherwise one instance is created and cached
					// until Dicom_Void.
					if (dicomType == null) { ExceptionRequest("OpenDicomFileWinCtrl.get_Dicom: DicomWinCtrl.DicomType not assigned, unable to provide IDicom object."); return null; }
					Dicom_ = dicomType.New() as IDicom;
				}
				return Dicom_;
			}
		}
		/// <summary>
		/// Dropping the cache makes the next access create a fresh instance; the load handler calls
		/// this after any exception.
		/// </summary>
		private void Dicom_Void()
		{ Dicom_ = null; }
		IDicom Dicom_;
		/// <summary>
		/// Reentry guard for the selection handler; it is cleared in that handler's finally block.
		/// </summary>
		bool of_FileSelector_SelectionChanged_Active = false;
		private void UpdateControl(object ss, EventArgs ee)
		{ sc_ViewerSelector.Size = ClientSize; }
		public int AddMenuItem_DisplayMode(ToolStripItemCollection tsic, int pos)
		{ int a = tsic.Count; if (pos < 0) pos = a;
			(Enum.GetValues(typeof(SplitContainerWinCtrl.PanelOrientation)) as SplitContainerWinCtrl.PanelOrientation[]).Convert((SplitContainerWinCtrl.PanelOrientation pox) => BaseControl.ToolStripMenuItemNew(pox.ToIcon().ToBitmap(ToolStripMenuItemIconSize), "Files " + pox.Flip().ToStartAlignment().DisplayName().ToLower(), (ss, ee) => sc_ViewerSelector.Orientation = pox, sc_ViewerSelector.Orientation == pox)).AddTo(tsic);
			// Returns how many items were added.
			return tsic.Count - a;
		}
		private void of_FileSelector_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{ ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items; tsic.Clear();
			AddMenuItem_DisplayMode(tsic, 0);
			// Cancelling stops an empty menu from appearing.
			if (tsic.Count == 0) e.Cancel = true;
		}
		private void dc_DicomViewer_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}
		private void of_FileSelector_SelectionChanged(object sender, EventArgs e)
		{ if (of_FileSelector_SelectionChanged_Active) return;
			of_FileSelector_SelectionChanged_Active = true;
			string pathFrom = null;
			Stream stream = null;
			try
			{ dc_DicomViewer.DicomTagDataArray = null;
				dc_DicomViewer.BitmapManagedArray = null;
				pathFrom = Path_.Combine(of_FileSelector.Path, of_FileSelector.SelectedFile);
				if (!pathFrom.IsNullOrTrimmedEmpty() && File.Exists(pathFrom))
				{ string fileNameWithoutExtension = Path_.GetFileNameWithoutExtension(pathFrom);
					stream = File.Open(pathFrom, FileMode.Open, FileAccess.Read, FileShare.Read);
					// Returning here still runs finally, which disposes the stream and resets the
					// guard.
					IDicom dicom = Dicom; if (dicom == null) return;
					ProgressStatusRequest("Loading Dicom '" + pathFrom + "'.");
					// Tags and images are read from the same open stream, tags first.
					dc_DicomViewer.DicomTagDataArray = dicom.ParseTags(stream, dicom.ParseTagsAvailable(stream));
					ArrayReadOnlyScalar<BitmapManaged> bitmapManagedArray = dicom.Read(stream);
					for (int a1 = 0; a1 < bitmapManagedArray.Length; a1++)
					{ bitmapManagedArray[a1].Uri = new Uri(pathFrom);
						bitmapManagedArray[a1].Name = fileNameWithoutExtension + " #" + (a1 + 1).ToString();
					}
					// When remembering is enabled, the DICOM file dialog later opens in this
					// file's directory.
					if (FileDialogs.OpenFileDialogRememberLast) FileDialogs.DicomFileSelectionDialog.InitialDirectory = Path_.GetDirectoryName(pathFrom);
					dc_DicomViewer.BitmapManagedArray = bitmapManagedArray;
					// The plural "s" is added unless the count is exactly 1, for example "1 image"
					// but "2 images".
					ProgressStatusRequest("Dicom file with " + bitmapManagedArray.Length.ToLongString() + " image" + "s".If(!(bitmapManagedArray.Length == 1)) + " loaded from '" + pathFrom + "'.");
				}
			}
			catch(Exception ee)
			{ Dicom_Void();
				// The path appears in the message only if it was computed before the failure.
				ExceptionRequest("OpenDicomFileWinCtrl.of_FileSelector_SelectionChanged: Exception assigning file data from " + (!pathFrom.IsNullOrTrimmedEmpty() ? "'" + pathFrom + "'" : string.Empty) + ".", ee);
			}
			finally
			{ if (stream != null) stream.Dispose();
				// Reset in finally so that a return or an exception cannot leave later selections
				// ignored.
				of_FileSelector_SelectionChanged_Active = false;
			}
		}
	}
	public class OpenDicomFileDialog : InputDialog
	{
		public OpenDicomFileDialog() : base(new OpenDicomFileWinCtrl())
		{ OpenDicomFileWinCtrl_ = InputWinCtrl.ClientControl  as OpenDicomFileWinCtrl;
			OpenDicomFileWinCtrl_.BitmapManagedSelectedIndexChanged += UpdateEnable;
			OpenDicomFileWinCtrl_.BitmapManagedArrayChange += UpdateEnable;
			// The initial call sets the OK state before any change event fires.
			Text = "Open Dicom Image Dialog"; Size = new Size(1100, 450); UpdateEnable(); }
		public OpenDicomFileWinCtrl OpenDicomFileWinCtrl { get { return OpenDicomFileWinCtrl_; } }
		public ArrayReadOnlyScalar<BitmapManaged> BitmapManagedArray { get { return OpenDicomFileWinCtrl_.BitmapManagedArray; } set { OpenDicomFileWinCtrl_.BitmapManagedArray = value; } }
		public event EventHandler BitmapManagedArrayChanged { add { OpenDicomFileWinCtrl_.BitmapManagedArrayChange += value; } remove { OpenDicomFileWinCtrl_.BitmapManagedArrayChange -= value; } }
		public bool BitmapManagedMultiSelection { get { return OpenDicomFileWinCtrl_.BitmapManagedMultiSelection; } set { OpenDicomFileWinCtrl_.BitmapManagedMultiSelection = value; } }
		public event EventHandler BitmapManagedMultiSelectionChanged { add { OpenDicomFileWinCtrl_.BitmapManagedMultiSelectionChanged += value; } remove { OpenDicomFileWinCtrl_.BitmapManagedMultiSelectionChanged -= value; } }
		OpenDicomFileWinCtrl OpenDicomFileWinCtrl_;
		private void UpdateEnable()
		{ InputWinCtrl.ButtonOK_Enabled = OpenDicomFileWinCtrl_.BitmapManagedSelectedIndex >= 0 || OpenDicomFileWinCtrl_.BitmapManagedArray.Length == 1; }
		private void UpdateEnable(object sender, EventArgs args)
		{ UpdateEnable(); }
	}
}
