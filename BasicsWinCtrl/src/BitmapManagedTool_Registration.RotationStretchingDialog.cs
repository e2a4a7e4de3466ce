/*
 * A dialog that collects a rotation angle, relative x and y stretch factors, a stretching mode and
 * an interpolation mode for image rotation and stretching. The constructor builds the controls,
 * stacks them vertically in the panel handed to the base InputDialog, wires each combo box's
 * selection back into its mode property, and sizes the window from label widths and button sizes.
 * The typed properties read and write the controls directly, replacing out-of-range values with
 * defaults. Static fields carry the last applied angle, stretch and interpolation mode across
 * dialog instances: the constructor seeds the angle and stretch controls from them, and Apply or
 * OK store them back.
 */
using  Basics;
using Numerics;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl {
	internal class RotationStretchingDialog: InputDialog {

		#region construction

		public RotationStretchingDialog(): base( new ControlArrayWinCtrl() ) {
			un_Angle			= new UnitNumberWinCtrl() { UnitId = UnitId.Angle, LabelText = "rotation angle", Value = AngleLastKnown, SizeAutoAdapt = true };
			un_StretchX			= new UnitNumberWinCtrl() { UnitId = UnitId.RelativeLength, LabelText = "relative x stetch", Value = StretchFactorRelativeLastKnown.X, SizeAutoAdapt = true };
			un_StretchY			= new UnitNumberWinCtrl() { UnitId = UnitId.RelativeLength, LabelText = "relative y stetch", Value = StretchFactorRelativeLastKnown.Y, SizeAutoAdapt = true };
			cb_BitmapStretchingMode	= new ComboBoxImageWinCtrl();
            cb_BitmapStretchingMode.ItemHeight = BaseControl.ComboBoxItemIconSize.ToInt() + BaseControl.ComboBoxImagePadding.Vertical;
            // Items are added in the order of Enum.GetValues, so a combo index and an index into
            // that same array name the same mode; the mode setters rely on this.
            cb_BitmapStretchingMode.Items.AddRange( ( Enum.GetValues( typeof( BitmapStretchingMode ) ) as BitmapStretchingMode[] ).Convert( ( bsmx ) => new ComboBoxImageItem() {
                Image	= bsmx.ToIcon().ToBitmap( BaseControl.ComboBoxItemIconSize ), Text = bsmx.DisplayName(), Tag = bsmx
            } ) );
			// The backing field also starts at -1, so this assignment does not return early: an
			// undefined value falls back to ChangeNumberOfPixels, and the matching item gets
			// selected.
			BitmapStretchingMode	= (BitmapStretchingMode)( -1 );
			bcl_BitmapStretchingMode	= new BaseControlLabelled( cb_BitmapStretchingMode, "stretching mode" ) { SizeAutoAdapt = true };
			cb_BitmapInterpolationMode	 = new ComboBoxImageWinCtrl();
            cb_BitmapInterpolationMode.ItemHeight = BaseControl.ComboBoxItemIconSize.ToInt() + BaseControl.ComboBoxImagePadding.Vertical;
            cb_BitmapInterpolationMode.Items.AddRange( ( Enum.GetValues( typeof( BitmapInterpolationMode ) ) as BitmapInterpolationMode[] ).Convert( ( bimx ) => new ComboBoxImageItem() {
                Image	= bimx.ToIcon().ToBitmap( BaseControl.ComboBoxItemIconSize ), Text = bimx.DisplayName(), Tag = bimx
            } ) );
			BitmapInterpolationMode	= (BitmapInterpolationMode)( -1 );
			bcl_BitmapInterpolationMode	= new BaseControlLabelled( cb_BitmapInterpolationMode, "interpolation mode" ) { SizeAutoAdapt = true };
			ca_Panel = InputWinCtrl.ClientControl as ControlArrayWinCtrl;
            ca_Panel.Orientation = System.Windows.Forms.Orientation.Vertical;
            ca_Panel.SizeAutoAdapt = true;
            ca_Panel.ClientControls = new Control[] { un_Angle, un_StretchX, un_StretchY, bcl_BitmapStretchingMode, bcl_BitmapInterpolationMode };

			un_Angle.BaseControlLabelled.ToolTip_Caption					  = "Rotation angle, positive for clock wise rotation.\n0° for no change.";
			un_StretchX.BaseControlLabelled.ToolTip_Caption				  = "Stretch factor in x direction, proportional to number of horizontal pixels.\n100% for no change.";
			un_StretchY.BaseControlLabelled.ToolTip_Caption				  = "Stretch factor in y direction, proportional to number of vertical pixels.\n100% for no change.";
			bcl_BitmapInterpolationMode.ToolTip_Caption = "Pixel interpolation mode defines 2-dimensional function used\nto approximate color values at non-integer the pixel postions.";
            bcl_BitmapStretchingMode.ToolTip_Caption = "Image stretching mode stipulates whether image length, pixel number or resolution is changed\nto realize the image stretching.";

			// Each item's Tag holds its enum value. When the setter writes SelectedIndex, this
			// handler fires again with the same value, and the setter's unchanged-value check ends
			// that loop.
			cb_BitmapInterpolationMode.SelectedIndexChanged	+= ( ss, ee ) => BitmapInterpolationMode	= cb_BitmapInterpolationMode.SelectedIndex >= 0 ? (BitmapInterpolationMode)( cb_BitmapInterpolationMode.Items[ cb_BitmapInterpolationMode.SelectedIndex ] as ComboBoxImageItem ).Tag : (BitmapInterpolationMode)( -1 );
			cb_BitmapStretchingMode		.SelectedIndexChanged	+= ( ss, ee ) => BitmapStretchingMode		= cb_BitmapStretchingMode.SelectedIndex >= 0 ? (BitmapStretchingMode)( cb_BitmapStretchingMode.Items[ cb_BitmapStretchingMode.SelectedIndex ] as ComboBoxImageItem ).Tag : (BitmapStretchingMode)( -1 );

			InputWinCtrl.ButtonApply_Visisble  = true;
			InputWinCtrl.ButtonReset_Visisble = true;

			Text					= "Image Rotation and Stretching";
			ca_Panel.Width			= 500;
			Size sz	= InputWinCtrl.ButtonReset.SizeDefault( InputWinCtrl.ButtonApply.SizeDefault( InputWinCtrl.ButtonCancel.SizeDefault( InputWinCtrl.ButtonOK.SizeDefault() ) ) );
			// Width is the larger of 1.6 times the widest UnitNumberWinCtrl label and 4.5 times
			// one button width plus spacing; other controls count as 0. For example, a 150-pixel
			// label gives 240, while an 80-pixel button with dX 5 gives 382.5, so the buttons
			// decide the width.
			Size = SizeFromClientSize( new Size(
			  Math.Max( 1.6f * ca_Panel.ClientControls.					Convert( ( cx ) => cx is UnitNumberWinCtrl ? ( cx as UnitNumberWinCtrl ).BaseControlLabelled.LabelTextSize.Width : 0 ).Max(), 4.5f * ( sz.Width + InputWinCtrl.dX ) ).ToIntMax(),
			  ca_Panel.Height + sz.Height + 2 * InputWinCtrl.dY
			) );

			// Apply and OK share one handler, so either button saves the current angle, stretch
			// and interpolation mode into the statics for the next dialog.
			EventHandler eh; InputWinCtrl.ButtonApply_Click += eh = ( ss, ee ) => { AngleLastKnown = AngleDeg; StretchFactorRelativeLastKnown = StretchFactorRelative; BitmapInterpolationModeLastKnown = BitmapInterpolationMode; }; InputWinCtrl.ButtonOK_Click += eh;
			// This recomputes the height from the panel plus the button row, keeping the width computed above.
			Size = SizeFromClientSize( new Size( ClientSize.Width, ca_Panel.Height + sz.Height + 2 * InputWinCtrl.dY ) );
		}
		#endregion
		#region methods, properties

		public float AngleDeg {
			get => un_Angle.Value.ToFloat();
			set => un_Angle.Value = value;
		}

		public PointF StretchFactorRelative {
			get => new PointF( un_StretchX.Value.ToFloat(), un_StretchY.Value.ToFloat() );
			set {
				// When the extension check rejects the point, both factors reset to 1, meaning
				// 100% and no stretch.
				if ( !value.IsRegularAndNonEmpty() )
					value = new PointF( 1f, 1f );
				un_StretchX.Value = value.X;
				un_StretchY.Value = value.Y;
			}
		}

		public BitmapInterpolationMode BitmapInterpolationMode {
			get => BitmapInterpolationMode_;
			set {
				if ( !Enum.IsDefined( typeof( BitmapInterpolationMode ), value ) )
					value = BitmapInterpolationMode.BiLinear;
				if ( value == BitmapInterpolationMode_ )
					return;
				BitmapInterpolationMode_		= value;
                // The combo box was filled from this same value array, so the position found here
                // is also the item index.
                cb_BitmapInterpolationMode.SelectedIndex =
                        ( Enum.GetValues( typeof( BitmapInterpolationMode ) ) as BitmapInterpolationMode[] ).IndexOf( value );
            }
		}
		/// <summary>
		/// The field starts outside the enum, so the first assignment in the constructor always
		/// counts as a change.
		/// </summary>
		BitmapInterpolationMode	BitmapInterpolationMode_	= (BitmapInterpolationMode)( -1 );

        public BitmapStretchingMode BitmapStretchingMode {
            get => BitmapStretchingMode_;
            set {
                if ( !Enum.IsDefined( typeof( BitmapStretchingMode ), value ) )
                    value = BitmapStretchingMode.ChangeNumberOfPixels;
                if ( value == BitmapStretchingMode_ )
                    return;
                BitmapStretchingMode_       = value;
                cb_BitmapStretchingMode.SelectedIndex =
                        ( Enum.GetValues( typeof( BitmapStretchingMode ) ) as BitmapStretchingMode[] ).IndexOf( value );
            }
        }
        BitmapStretchingMode    BitmapStretchingMode_   = (BitmapStretchingMode)( -1 );
		#endregion
		#region privates

		/// <summary>
		/// These static fields are shared by every dialog instance, so values survive after a
		/// dialog is closed.
		/// </summary>
		static	double					 AngleLastKnown						=  0d;

		static	PointF					 StretchFactorRelativeLastKnown		= new PointF( 1f, 1f );

		static	BitmapInterpolationMode	 BitmapInterpolationModeLastKnown	= BitmapInterpolationMode.BiLinear;

		UnitNumberWinCtrl				 un_Angle;

		UnitNumberWinCtrl				 un_StretchX;

		UnitNumberWinCtrl				 un_StretchY;

		ComboBoxImageWinCtrl			 cb_BitmapInterpolationMode;

		BaseControlLabelled				 bcl_BitmapInterpolationMode;

		ComboBoxImageWinCtrl			 cb_BitmapStretchingMode;

		BaseControlLabelled				 bcl_BitmapStretchingMode;

		ControlArrayWinCtrl				 ca_Panel;
		#endregion
	}
}
