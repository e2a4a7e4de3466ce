/*
 * Turns each isomap bitmap value mode into text and an icon for display: a long name, a short
 * name, a one-sentence description and a bitmap. Each method is a standalone switch on the mode.
 * Only the Bitmap mode uses the supplied unit id, falling back to generic wording or a film icon
 * when it is null. Unlisted modes fall back to the enum's own name or an empty icon.
 */
using Basics;
using System;
using System.Drawing;
using System.Windows.Forms;
using static System.Math;

namespace BasicsWinCtrl;

public static class BitmapIsoMapWinCtrl_Extensions
{
	/// <summary>
	/// In Bitmap mode the unit name, or "bitmap" when no unit is given, is capitalized and suffixed
	/// with " value".
	/// </summary>
	public static string DisplayName(this BitmapIsoMapWinCtrl.BitmapValueModes Mode, IUnitId BitmapUnitId) =>
		Mode switch
		{
			BitmapIsoMapWinCtrl.BitmapValueModes.Bitmap => (BitmapUnitId != null ? BitmapUnitId.Name : "bitmap").CapitalizeFirst() + " value",
			BitmapIsoMapWinCtrl.BitmapValueModes.ColorChannel => "Color channel value",
			BitmapIsoMapWinCtrl.BitmapValueModes.RelativeRangeMinMax => "Relative to [min, max] range",
			BitmapIsoMapWinCtrl.BitmapValueModes.RelativeRangeZeroMax => "Relative to [0, max] range",
			_ => Mode.ToString()
		};

	/// <summary>
	/// The color channel label comes from the shared ColorChannel unit, so the BitmapUnitId
	/// argument is ignored in every mode except Bitmap.
	/// </summary>
	public static string DisplayShortName(this BitmapIsoMapWinCtrl.BitmapValueModes Mode, IUnitId BitmapUnitId) =>
		Mode switch
		{
			BitmapIsoMapWinCtrl.BitmapValueModes.Bitmap => (BitmapUnitId != null ? BitmapUnitId.ShortName : "bmp value").CapitalizeFirst(),
			BitmapIsoMapWinCtrl.BitmapValueModes.ColorChannel => UnitId.ColorChannel.ShortName,
			BitmapIsoMapWinCtrl.BitmapValueModes.RelativeRangeMinMax => "rel [min, max]",
			BitmapIsoMapWinCtrl.BitmapValueModes.RelativeRangeZeroMax => "rel [0, max]",
			_ => Mode.ToString()
		};

	/// <summary>
	/// Here the unit name is added in parentheses only when present, and it is left uncapitalized.
	/// </summary>
	public static string Description(this BitmapIsoMapWinCtrl.BitmapValueModes Mode, IUnitId BitmapUnitId) =>
		Mode switch
		{
			BitmapIsoMapWinCtrl.BitmapValueModes.Bitmap => "Scaled bitmap value" + (BitmapUnitId != null ? " (" + BitmapUnitId.Name + ")" : string.Empty) + " is used for isomap.",
			BitmapIsoMapWinCtrl.BitmapValueModes.ColorChannel => "Color channel value " + " is used for isomap.",
			BitmapIsoMapWinCtrl.BitmapValueModes.RelativeRangeMinMax => "Relative value with respect to [min, max] value range" + " is used for isomap.",
			BitmapIsoMapWinCtrl.BitmapValueModes.RelativeRangeZeroMax => "Relative value with respect to [0, max value] range" + " is used for isomap.",
			_ => Mode.ToString()
		};

	/// <summary>
	/// Every branch renders at the requested Size, and unknown modes get an empty icon instead of
	/// throwing.
	/// </summary>
	public static Bitmap ToIconBitmap(this BitmapIsoMapWinCtrl.BitmapValueModes Mode, IconSize Size, IUnitId BitmapUnitId) =>
		Mode switch
		{
			BitmapIsoMapWinCtrl.BitmapValueModes.Bitmap => (BitmapUnitId != null ? BitmapUnitId.DisplayIcon() : Resources.Icons.PreDef.BmpFilm).ToBitmap(Size),
			BitmapIsoMapWinCtrl.BitmapValueModes.ColorChannel => UnitId.ColorChannel.DisplayIcon().ToBitmap(Size),
			BitmapIsoMapWinCtrl.BitmapValueModes.RelativeRangeMinMax => Resources.Icons.PreDef.RangeMaximize.ToBitmap(Size),
			BitmapIsoMapWinCtrl.BitmapValueModes.RelativeRangeZeroMax => Resources.Icons.PreDef.RangeMaxOnlyRight.ToBitmap(Size),
			_ => Resources.Icons.PreDef.Empty.ToBitmap(Size),
		};
}
