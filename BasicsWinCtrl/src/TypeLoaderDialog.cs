/*
 * Hosts a TypeLoaderWinCtrl as the client of a dialog form, titled and sized through the
 * InputDialog helpers. The control's OK and Cancel buttons set DialogResult and close the form,
 * and Types passes straight through to the control. Serialization nests the form's own state under
 * prefix_0 and the control's state under prefix_1.
 */
using System;
using System.Windows.Forms;

using Basics;

namespace BasicsWinCtrl
{

	public class TypeLoaderDialog : FormFromControl, IRecurSerializable
	{

		TypeLoaderWinCtrl TypeLoaderWinCtrl_;

		public TypeLoaderDialog() : base(new TypeLoaderWinCtrl(), true, PaddingDefault.All)
		{
			InputDialog.AssignDialogProperties(this);
			TypeLoaderWinCtrl_ = ClientControl as TypeLoaderWinCtrl;
			Text = "Type Loader";

			TypeLoaderWinCtrl_.ButtonOk_Click
				+= (s, e) => { DialogResult = DialogResult.OK; Close(); };
			TypeLoaderWinCtrl_.ButtonCancel_Click
				+= (s, e) => { DialogResult = DialogResult.Cancel; Close(); };

			InputDialog.AssignDialogProperties(this);
			InputDialog.AssignDialogDefaultBounds(this);
		}

		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix += "_";
			// With prefix "p" the base writes under "p_0" and the control under "p_1";
			// SetObjectData below reads the same keys, so both methods must change together.
			base.GetObjectData(prefix + 0.ToString(), info, context);
			TypeLoaderWinCtrl_.GetObjectData(prefix + 1.ToString(), info, context);
		}

		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix += "_";
			base.SetObjectData(prefix + 0.ToString(), info, context);
			TypeLoaderWinCtrl_.SetObjectData(prefix + 1.ToString(), info, context);
		}

		#region Properties

			public TypeLoaderWinCtrl TypeLoaderWinCtrl
			{
				get { return TypeLoaderWinCtrl_; }
			}

			public virtual TypeLoaderWinCtrl.NamedType[] Types
			{
				get { return TypeLoaderWinCtrl_.Types; }
				set { TypeLoaderWinCtrl_.Types = value; }
			}

		#endregion Properties

		protected override bool OnApplicationExit()
		{
			return true;
		}

	} // class TypeLoaderDialog

} // namespace BasicsWinCtrl
