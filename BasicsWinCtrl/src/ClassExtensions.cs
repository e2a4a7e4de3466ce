/*
 * Extension methods that give program enums and Windows Forms enums their user-facing names,
 * descriptions and icons. They also test and convert axis unit ids, compute a 3D bounding box,
 * filter registration detection sets, translate between scanner headers and source info, and
 * rotate or flip a bitmap or a selection of it. Most methods are independent lookups built on a
 * switch, falling back to the enum's ToString or the Empty icon. Apply is the one with real flow:
 * it validates a selection rectangle, copies that region out of a BitmapManaged, rearranges its
 * pixels and writes the result back, replacing the whole image when the region's size changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Basics;

using Resources;



namespace BasicsWinCtrl
{
public static partial class ClassExtensions
{
#region IUserInterfaceItem

/// <summary>
/// Two items are the same when they are the same reference, which includes both being null.
/// Otherwise neither may be null, and both Name and ToolTipText must match as strings; no other
/// member is compared.
/// </summary>
public static bool SameAs(
	this IUserInterfaceItem Item1, 
	IUserInterfaceItem      Item2)
{
	if (object.ReferenceEquals(Item1, Item2))
		return true;

	else if (Item1 == null ||
		Item2 == null ||
		Item1.Name != Item2.Name ||
		Item1.ToolTipText != Item2.ToolTipText)
		return false;

	return true;
}

#endregion

#region AxisUnit etc
/// <summary>
/// Delegates entirely to AxisUnitNumberWinCtrl.IsAxisUnit; unlike the two tests below, it has no
/// null guard of its own.
/// </summary>
public static bool IsPixelAxisUnit(
	this IUnitId UnitId)
{
	return AxisUnitNumberWinCtrl.IsAxisUnit(UnitId);
}



/// <summary>
/// Both the regular and the small length unit qualify; a null id yields false instead of calling
/// SameAs on it.
/// </summary>
public static bool IsLengthAxisUnit(
	this IUnitId UnitId)
{
	if (UnitId == null)
		return false;

	return UnitId.SameAs(Basics.UnitId.Length) ||
		UnitId.SameAs(Basics.UnitId.LengthSmall);
}



/// <summary>
/// Only the relative length unit qualifies; null yields false.
/// </summary>
public static bool IsRelativeAxisUnit(
	this IUnitId UnitId)
{
	if (UnitId == null)
		return false;

	return UnitId.SameAs(Basics.UnitId.RelativeLength);
}


/// <summary>
/// True when any of the three unit tests above matches, so this is the union of pixel, length and
/// relative units.
/// </summary>
public static bool IsSomeAxisUnit(
	this IUnitId UnitId)
{
	return IsPixelAxisUnit(UnitId) ||
		IsLengthAxisUnit(UnitId) ||
		IsRelativeAxisUnit(UnitId);
}


/// <summary>
/// Tests run in the order pixel, length, relative, so an id that matches several gets the first
/// mode. An id that matches none comes back as (AxisUnitModes)(-1), which callers must compare
/// against because no exception is raised.
/// </summary>
public static AxisUnitModes ToAxisUnitMode(
	this IUnitId UnitId)
{
	if (IsPixelAxisUnit(UnitId))
		return AxisUnitModes.Pixel;

	if (IsLengthAxisUnit(UnitId))
		return AxisUnitModes.Length;

	if (IsRelativeAxisUnit(UnitId))
		return AxisUnitModes.Relative;

	return (AxisUnitModes)(-1);
}
#endregion

#region CuboidDbl3D

/// <summary>
/// Builds the axis-aligned bounding box by tracking the minimum and maximum on each axis. Example:
/// (1,5,0) and (3,2,-1) give x 1..3, y 2..5 and z -1..0. The array must not be null, because Length
/// is read before any check; an empty array gives a default CuboidDbl3D.
/// </summary>
public static CuboidDbl3D ToRectangleEnvelope(
	this PointDbl3D[] pt)
{
	if (pt.Length == 0)
		return new CuboidDbl3D();

	// Seeding with the first point instead of with infinities makes a one-point array a degenerate
	// box at that point, which is why the loop starts at index 1.
	double	xmin = pt[0].X;
	double	xmax = pt[0].X;
	double	ymin = pt[0].Y;
	double	ymax = pt[0].Y;
	double	zmin = pt[0].Z;
	double	zmax = pt[0].Z;
	PointDbl3D	p;

	for (int i = 1; i < pt.Length; i++)
	{
		p = pt[i];

		xmin = Math.Min(xmin, p.X);
		xmax = Math.Max(xmax, p.X);
		ymin = Math.Min(ymin, p.Y);
		ymax = Math.Max(ymax, p.Y);
		zmin = Math.Min(zmin, p.Z);
		zmax = Math.Max(zmax, p.Z);
	}

	return new CuboidDbl3D(
		new RangeScalar(xmin, xmax),
		new RangeScalar(ymin, ymax),
		new RangeScalar(zmin, zmax));
}
#endregion

#region BitmapPointSelector

/// <summary>
/// FiducialGeneral counts as horizontal here and as vertical in IsVertical, so a general fiducial
/// passes both tests.
/// </summary>
public static bool IsHorizontal(
	this BitmapPointSelector.PointTypes PointType)
{
	return PointType == BitmapPointSelector.PointTypes.FiducialHorizontal ||
		PointType == BitmapPointSelector.PointTypes.FiducialGeneral;
}



public static bool IsVertical(
	this BitmapPointSelector.PointTypes PointType)
{
	return PointType == BitmapPointSelector.PointTypes.FiducialVertical ||
		PointType == BitmapPointSelector.PointTypes.FiducialGeneral;
}
#endregion

#region ProfileRanger.NormalizationModes

/// <summary>
/// Long label for a normalization mode; any mode not listed falls back to its enum name.
/// </summary>
public static string DisplayName(
	this ProfileNormalizationModes mode)
{
	switch (mode)
	{
		case ProfileNormalizationModes.None:
			return "color channel values";
		case ProfileNormalizationModes.NormalizeGlobalMinMax:
			return "normalize global min and max to 0 and 1";
		case ProfileNormalizationModes.EqualizeLocalMinMax:
			return "equalize all local min and max values to 0 and 1.";
		case ProfileNormalizationModes.TruncateAtSmallestMinMax:
			return "truncate at smallest local min and max values" +
				" and normalize to 0 and 1.";
	}
	return mode.ToString();
}



/// <summary>
/// Unlisted modes get the enum name followed by " profile".
/// </summary>
public static string DisplayProfileName(
	this ProfileNormalizationModes mode)
{
	switch (mode)
	{
		case ProfileNormalizationModes.None:
			return "color profile";
		case ProfileNormalizationModes.NormalizeGlobalMinMax:
			return "normalized profile";
		case ProfileNormalizationModes.EqualizeLocalMinMax:
			return "equalized profile";
		case ProfileNormalizationModes.TruncateAtSmallestMinMax:
			return "truncated profile";
	}
	return mode.ToString() + " profile";
}



/// <summary>
/// Short tags for compact labels; for unlisted modes the fallback is the same long form that
/// DisplayProfileName produces, not an abbreviation.
/// </summary>
public static string DisplayProfileShortName(
	this ProfileNormalizationModes mode)
{
	switch (mode)
	{
		case ProfileNormalizationModes.None:
			return "col";
		case ProfileNormalizationModes.NormalizeGlobalMinMax:
			return "norm";
		case ProfileNormalizationModes.EqualizeLocalMinMax:
			return "equ";
		case ProfileNormalizationModes.TruncateAtSmallestMinMax:
			return "cut";
	}
	return mode.ToString() + " profile";
}



public static string Description(
	this ProfileNormalizationModes mode)
{
	switch (mode)
	{
		case ProfileNormalizationModes.None:
			return "Leaves profile data unchanged" +
				" and uses color channel values.";
		case ProfileNormalizationModes.NormalizeGlobalMinMax:
			return "Normalizes global minimum and maximum values, so that" +
				" all profiles values are strictly between 0 and 1.";
		case ProfileNormalizationModes.EqualizeLocalMinMax:
			return "Equalizes all local minima to 0 and all maxima to 1" +
				" by applying local scaling.";
		case ProfileNormalizationModes.TruncateAtSmallestMinMax:
			return "Truncates local minima at highest local minimum and" +
				" local maxima at lowest local maximum value and" +
				" normalize truncated values to 0 and 1.";
	}
	return mode.ToString();
}



/// <summary>
/// Picks a predefined icon for each mode and renders it at the requested size; unlisted modes get
/// the Empty icon rendered at that size.
/// </summary>
public static Image ToImage(
	this ProfileNormalizationModes mode,
	IconSize   Size)
{
	switch (mode)
	{
		case ProfileNormalizationModes.None:
			return Icons.PreDef.ProfileMinMax
				.ToBitmap(Size);

		case ProfileNormalizationModes.NormalizeGlobalMinMax:
			return Icons.PreDef.ProfileMinMaxNormalized
				.ToBitmap(Size);

		case ProfileNormalizationModes.EqualizeLocalMinMax:
			return Icons.PreDef.ProfileMinMaxEqualzed
				.ToBitmap(Size);

		case ProfileNormalizationModes.TruncateAtSmallestMinMax:
			return Icons.PreDef.ProfileMinMaxTruncated
				.ToBitmap(Size);
	}
	return Icons.PreDef.Empty
		.ToBitmap(Size);
}



/// <summary>
/// Selects which precomputed series of the profile to use. The three named modes return Profile's
/// own y_equalized, y_normalized or y_truncated as they are, while None and any other mode go
/// through CloneSmart on the raw y values.
/// </summary>
public static double[] Y(
	this ProfileNormalizationModes mode,
	Numerics.ArrayLocalMinMax     Profile)
{
	switch (mode)
	{
			case ProfileNormalizationModes.EqualizeLocalMinMax:
				return Profile.y_equalized;
			case ProfileNormalizationModes.NormalizeGlobalMinMax:
				return Profile.y_normalized;
			case ProfileNormalizationModes.TruncateAtSmallestMinMax:
				return Profile.y_truncated;
}
	return Profile.y.CloneSmart();
}
#endregion

#region RangeScalar

/// <summary>
/// Spells out min and max; other values fall back to the enum name.
/// </summary>
public static string DisplayName(this RangeScalar.Values Value)
{
	switch (Value)
	{
		case RangeScalar.Values.min:
			return "minimum";
		case RangeScalar.Values.max:
			return "maximum";
	}
	return Value.ToString();
}



/// <summary>
/// min maps to the down-arrow icon and max to the up-arrow icon; other values get the Empty icon.
/// </summary>
public static Icon ToIcon(this RangeScalar.Values Value)
{
	switch (Value)
	{
		case RangeScalar.Values.min:
			return Icons.PreDef.MoveDown;
		case RangeScalar.Values.max:
			return Icons.PreDef.MoveUp;
	}
	return Icons.PreDef.Empty;
}
#endregion

#region RegistrationDetectionSet
/// <summary>
/// Each Filter overload keeps the sets that match one or two properties by handing a predicate to
/// the general Filter. A null or empty input returns null rather than an empty array, so callers
/// must check for null.
/// </summary>
public static RegistrationDetectionSet[] Filter(
	this RegistrationDetectionSet[] rds,
	RotateFlipType			RotateFlipCase)
{
	if (rds == null ||
		rds.Length == 0)
		return null;

	return rds.Filter(
		rdsx => rdsx.RotateFlipCase == RotateFlipCase);
}



/// <summary>
/// Matches on RegionTemplateContentAlignment only; the same null rule applies.
/// </summary>
public static RegistrationDetectionSet[] Filter(
	this RegistrationDetectionSet[] rds,
	ContentAlignment		Alignment)
{
	if (rds == null ||
		rds.Length == 0)
		return null;

	return rds.Filter(
		rdsx => rdsx.RegionTemplateContentAlignment == Alignment);
}



/// <summary>
/// Matches on RegionTemplateAxisUnitMode only; the same null rule applies.
/// </summary>
public static RegistrationDetectionSet[] Filter(
	this RegistrationDetectionSet[] rds,
	AxisUnitModes			AxisUnitMode)
{
	if (rds == null ||
		rds.Length == 0)
		return null;

	return rds.Filter(
		rdsx => rdsx.RegionTemplateAxisUnitMode == AxisUnitMode);
}

/// <summary>
/// A set is kept only when its RotateFlipCase and its template alignment both equal the given
/// values.
/// </summary>
public static RegistrationDetectionSet[] Filter(
	this RegistrationDetectionSet[] rds,
	RotateFlipType			RotateFlipCase,
	ContentAlignment		Alignment)
{
	if (rds == null ||
		rds.Length == 0)
		return null;

	return rds.Filter(
		rdsx => rdsx.RotateFlipCase == RotateFlipCase &&
		rdsx.RegionTemplateContentAlignment == Alignment);
}



/// <summary>
/// Returns positions within rds instead of the sets themselves, so the results can index parallel
/// arrays; null or empty input gives null.
/// </summary>
public static int[] FilterToIndices(
	this RegistrationDetectionSet[] rds,
	RotateFlipType RotateFlipCase)
{
	if (rds == null ||
		rds.Length == 0)
		return null;

	return rds.FilterToIndices(
		rdsx => (rdsx.RotateFlipCase == RotateFlipCase));
}



/// <summary>
/// Index variant keyed on template alignment, with the same null rule.
/// </summary>
public static int[] FilterToIndices(
	this RegistrationDetectionSet[] rds,
	ContentAlignment Alignment)
{
	if (rds == null ||
		rds.Length == 0)
		return null;

	return rds.FilterToIndices(
		rdsx => (rdsx.RegionTemplateContentAlignment == Alignment));
}
#endregion

#region RotateFlipModifications
/// <summary>
/// Label for a rotate or flip choice; unlisted values use the enum name.
/// </summary>
public static string DisplayName(this RotateFlipModifications RotateFlipModification)
{
	switch (RotateFlipModification)
	{

		case RotateFlipModifications.Rotate180:
			return "Rotate 180°";

		case RotateFlipModifications.RotateLeft90:
			return "Rotate left 90°";

		case RotateFlipModifications.RotateRight90:
			return "Rotate right 90°";

		case RotateFlipModifications.FlipHorizontal:
			return "Flip horizontally";

		case RotateFlipModifications.FlipVertical:
			return "Flip vertically";

		case RotateFlipModifications.NoFlipNoRotation:
			return "None";
	}
	return RotateFlipModification.ToString();
}



/// <summary>
/// Icon for each modification; unlisted values get the Empty icon.
/// </summary>
public static Icon ToIcon(this RotateFlipModifications RotateFlipModification) 
{
	switch (RotateFlipModification)
	{

		case RotateFlipModifications.Rotate180:
			return Icons.PreDef.RotateRight;

		case RotateFlipModifications.RotateLeft90:
			return Icons.PreDef.RotateLeft90;

		case RotateFlipModifications.RotateRight90:
			return Icons.PreDef.RotateRight90;

		case RotateFlipModifications.FlipHorizontal:
			return Icons.PreDef.FlipHorizontal;

		case RotateFlipModifications.FlipVertical:
			return Icons.PreDef.FlipVertical;

		case RotateFlipModifications.NoFlipNoRotation:
			return Icons.PreDef.FlipNone;
	}
	return Icons.PreDef.Empty;
}



/// <summary>
/// Help text for each modification; unlisted values fall back to DisplayName, which in turn falls
/// back to the enum name.
/// </summary>
public static string Description(this RotateFlipModifications RotateFlipModification)
{
	switch (RotateFlipModification)
	{

		case RotateFlipModifications.Rotate180:
			return "Rotates image or image selection 180°.";

		case RotateFlipModifications.RotateLeft90:
			return "Rotates image 90° counter clockwise.";

		case RotateFlipModifications.RotateRight90:
			return "Rotates image 90° clockwise.";

		case RotateFlipModifications.FlipHorizontal:
			return "Flips image or image selection in horizontal direction.";

		case RotateFlipModifications.FlipVertical:
			return "Flips image or image selection in vertical direction.";

		case RotateFlipModifications.NoFlipNoRotation:
			return "No flipping or rotation.";
	}
	return DisplayName(RotateFlipModification);
}



/// <summary>
/// Applies modification to image of this instance, throws exceptions on fail.
/// </summary>
public static	bool		Apply(
	this RotateFlipModifications	Modification,
	BitmapManaged	BitmapManaged)
{
	// Passing null as the frame makes the other overload treat the whole image as the selection,
	// which is also what allows 90° rotations of a non-square image.
	return Apply(
		Modification,
		BitmapManaged,
		null);
}



/// <summary>
/// Applies modification to image of this instance, throws exceptions on fail.
/// </summary>
/// <param name="FrameOrg">null defaults to whole image</param>
public static	bool		Apply(
	this RotateFlipModifications	Modification,
	BitmapManaged	BitmapManaged,
	BitmapRegionSelector FrameOrg)
{
	// Errors are reported through the bitmap's IExceptionRequester, after which the method returns
	// false. frameOrgArg keeps the caller's original argument, so the rotation cases can tell an
	// explicit selection from the whole-image default built below.
	IExceptionRequester	eh = BitmapManaged ;
	BitmapRegionSelector	frameOrgArg = FrameOrg;
	// Without a selector, the whole image becomes a rectangular selection.
	if (FrameOrg == null)
	{
		FrameOrg = new BitmapRegionSelector(){
			Frame = BitmapManaged.Size.ToRectangle(),
			Shape = BitmapRegionSelector.Shapes.Rectangle
		};
	}

	Rectangle	frameOrgN = FrameOrg.Frame
		.ToRectangle()
		.Normalize();
	Rectangle	frameModN = Rectangle.Empty;

	if (BitmapManaged == null)
	{
		eh.ExceptionRequest("BitmapManagedTool_RotateFlip_Extensions.Apply:" +
			" No bitmap assigned to modify.");
		return false;
	}

	// An empty region, or one reaching outside the image, is rejected before any pixel is read.
	if (frameOrgN.IsEmpty)
	{
		eh.ExceptionRequest("BitmapManagedTool_RotateFlip_Extensions.Apply:" +
			" Modification rectangle cannot be empty," +
			" effective selection = .");
		return false;
	}

	if (!BitmapManaged.Size.ToRectangle().Contains(frameOrgN))
	{
		eh.ExceptionRequest("Modification rectangle outside" +
			" the image region is not applicable," +
			" selection = " + (frameOrgN).ToString() +
			", image = " + BitmapManaged.Size.ToRectangle().ToString() +
			".");
		return false;
	}

	try
	{
		FrameOrg = FrameOrg.Clone() as BitmapRegionSelector;
		// bitmapOrg holds only the selected region, so pixel indices below are relative to
		// frameOrgN's top-left corner. InSelector, by contrast, receives image coordinates formed
		// by adding that corner to the indices.
		IBitmap64	bitmapOrg = BitmapManaged.Bitmap64Get(frameOrgN);
		Size	sizeOrg = bitmapOrg.Size ;

		switch (Modification)
		{
			// A 90° rotation swaps width and height, so it writes into a new bitmap of the
			// transposed size. It runs only when the shape is square or no selector was passed; an
			// explicit non-square selection returns false without a report.
			case RotateFlipModifications.RotateLeft90:
			{
				frameModN = DrawingFormsExtensions
					.ToRectangle(frameOrgN.TopLeft(), frameOrgN.BottomRight());

				IBitmap64	bitmapMod = new
					Bitmap48bppRGB(
						new Size(
							Height(bitmapOrg), Width(bitmapOrg)),
							bitmapOrg.Resolution);

				if (FrameOrg.Shape.IsSquare() ||
					frameOrgArg == null)
				{
					// Rectangular shapes rotate every pixel; other shapes rotate only the pixels
					// inside the selector and copy the rest unchanged at the same indices.
					if (FrameOrg.Shape.IsRectangular())
					{
						for (int j = 0; j < sizeOrg.Height; j++)
						{
							for (int i = 0; i < sizeOrg.Width; i++)
							{
								bitmapMod[j,i] =
									bitmapOrg[sizeOrg.Width - 1 - i, j];
						} } }
					else
					{
						for (int j = 0; j < sizeOrg.Height; j++)
						{
							for (int i = 0; i < sizeOrg.Width; i++)
							{
								if (FrameOrg.InSelector(
									frameOrgN.TopLeft().Add(i, j)))
								{
									bitmapMod[j,i] =
										bitmapOrg[sizeOrg.Width - 1 - i, j];
								}
								else
									bitmapMod[j,i] = bitmapOrg[j,i];
						} } }

					// From here on bitmapOrg refers to the rotated copy, which is what gets
					// written back after the switch.
					bitmapOrg = bitmapMod;
				}
				else
					return false;

				break;
			}

			// Same constraints as the left rotation, except the source is read from the mirrored
			// row index instead of the mirrored column.
			case RotateFlipModifications.RotateRight90:
			{
				frameModN = DrawingFormsExtensions
					.ToRectangle(frameOrgN.TopLeft(), frameOrgN.BottomRight());

				IBitmap64	bitmapMod = new
					Bitmap48bppRGB(
						new Size(
							Height(bitmapOrg), Width(bitmapOrg)),
							bitmapOrg.Resolution);

				if (FrameOrg.Shape.IsSquare() ||
					frameOrgArg == null)
				{
					if (FrameOrg.Shape.IsRectangular())
					{
						for (int i = 0; i < sizeOrg.Height; i++)
						{
							for (int j = 0; j < sizeOrg.Width; j++)
							{
								bitmapMod[i,j] =
									bitmapOrg[j, sizeOrg.Height - 1 - i];
						} } }
					else
					{
						for (int i = 0; i < sizeOrg.Height; i++)
						{
							for (int j = 0; j < sizeOrg.Width; j++)
							{
								if (FrameOrg.InSelector(
									frameOrgN.TopLeft().Add(j, i)))
								{
									bitmapMod[i,j] =
										bitmapOrg[j, sizeOrg.Height - 1 - i];
								}
								else
									bitmapMod[i,j] = bitmapOrg[i,j];
						} } }

					bitmapOrg = bitmapMod;
				}
				else
					return false;

				break;
			}

			// A half turn keeps the size, so it is allowed for any shape and selection. It still
			// writes into a new bitmap, because each target pixel reads from the opposite corner,
			// and doing it in place would overwrite sources before they are read.
			case RotateFlipModifications.Rotate180:
			{
				frameModN = DrawingFormsExtensions
					.ToRectangle(frameOrgN
						.BottomRight(), frameOrgN.TopLeft());

				IBitmap64	bitmapMod = new
					Bitmap48bppRGB(
						bitmapOrg.Size,
						bitmapOrg.Resolution);

				if (FrameOrg.Shape.IsRectangular())
				{
					for (int i = 0; i < sizeOrg.Height; i++)
					{
						for (int j = 0; j < sizeOrg.Width; j++)
						{
							bitmapMod[j,i] =
								bitmapOrg[sizeOrg.Width - 1 - j, sizeOrg.Height - 1 - i];
					} } }
				else
				{
					for (int i = 0; i < sizeOrg.Height; i++)
					{
						for (int j = 0; j < sizeOrg.Width; j++)
						{
							if (FrameOrg.InSelector(
								frameOrgN.TopLeft().Add(j, i)))
							{
								bitmapMod[j,i] =
									bitmapOrg[
										sizeOrg.Width - 1 - j,
											sizeOrg.Height - 1 - i];
							}
							else
								bitmapMod[j,i] = bitmapOrg[j,i];
					} } }

				bitmapOrg = bitmapMod;

				break;
			}

			// Swaps pixel pairs in place across the vertical centre line. The inner loop stops at
			// Width / 2, so a width of 5 swaps columns 0↔4 and 1↔3 and leaves column 2 alone. For
			// other shapes, a pair is swapped only when its left pixel lies in the selector.
			case RotateFlipModifications.FlipHorizontal:
			{
				// Corners are passed in swapped order here, top right first, whereas the 90° cases
				// pass top left first.
				frameModN = DrawingFormsExtensions
					.ToRectangle(
						frameOrgN.TopRight(), frameOrgN.BottomLeft());

				Color64	color;

				if (FrameOrg.Shape.IsRectangular())
				{
					for (int i = 0; i < sizeOrg.Height; i++)
					{
						for (int j = 0; j < sizeOrg.Width / 2; j++)
						{
							color = bitmapOrg[j, i];
							bitmapOrg[j, i] =
								bitmapOrg[sizeOrg.Width - 1 - j,i];
							bitmapOrg[sizeOrg.Width - 1 - j, i] = color;
				} } }
				else
				{
					for (int i = 0; i < sizeOrg.Height; i++)
					{
						for (int j = 0; j < sizeOrg.Width / 2; j++)
						{
							if (FrameOrg.InSelector(
								frameOrgN.TopLeft().Add(j, i)))
							{
								color = bitmapOrg[j, i];
								bitmapOrg[j, i] =
									bitmapOrg[sizeOrg.Width - 1 - j, i];
								bitmapOrg[sizeOrg.Width - 1 - j, i] = color;
				} } } }

				break;
			}

			// Swaps rows across the horizontal centre line up to Height / 2, so the middle row of
			// an odd height stays where it is.
			case RotateFlipModifications.FlipVertical:
			{
				frameModN = DrawingFormsExtensions
					.ToRectangle(
						frameOrgN.BottomLeft(), frameOrgN.TopRight());

				Color64	color;

				if (FrameOrg.Shape.IsRectangular())
				{
					// Rectangular selections swap whole rows through the byte arrays that the row
					// indexer returns. arr is a scratch row cloned from row 0 only to get a buffer
					// of the right length.
					byte[]	arr = bitmapOrg[0].Clone() as byte[];

					for (int i = 0; i < sizeOrg.Height / 2; i++)
					{
						// Three copies exchange row i with its mirror: row i into the buffer, the
						// mirror into row i, then the buffer into the mirror.
						bitmapOrg[i].CopyTo(arr, 0);
						bitmapOrg[sizeOrg.Height - 1 - i]
							.CopyTo(bitmapOrg[i], 0);
						arr.CopyTo(bitmapOrg[sizeOrg.Height - 1 - i], 0);
					}
				}
				else
				{
					// Other shapes swap pixel by pixel, deciding by whether the upper pixel of
					// each pair lies in the selector.
					for (int i = 0; i < sizeOrg.Height / 2; i++)
					{
						for (int j = 0; j < sizeOrg.Width; j++)
						{
							if (FrameOrg.InSelector(
								frameOrgN.TopLeft().Add(j, i)))
							{
								color = bitmapOrg[j, i];
								bitmapOrg[j, i] =
									bitmapOrg[j, sizeOrg.Height - 1 - i];
								bitmapOrg[j, sizeOrg.Height - 1 - i] = color;
				} } } }
				break;
			}

			// Any other value, including NoFlipNoRotation, is reported and returns false.
			default:
				eh.ExceptionRequest("BitmapManagedTool_RotateFlip_Extensions.Apply:" +
					" Unhandled RotateFlipModifications = '" +
					Modification.ToString() + "'.");
				return false;
		}

		// The modified frame passes through RectangleToSource of the image's ImageInfo before it
		// is stored.
		frameModN = BitmapManaged
			.ImageContext
			.ImageInfo
			.RectangleToSource(frameModN);

		// When the region keeps its size (flips, half turns, and 90° turns of a square), the
		// result is written back at the region's original location. Otherwise a 90° turn changed
		// the dimensions, e.g. 100×60 becoming 60×100. In that case the whole bitmap is replaced
		// through CopyFrom, using a cloned context whose SourceSwappedXY marks the swapped axes.
		if (bitmapOrg.Size == frameOrgN.Size)
		{
			BitmapManaged.ImageContext.ImageInfo.Frame = frameModN;
			BitmapManaged.Bitmap64Set(bitmapOrg, frameOrgN.Location);
		}
		else
		{
			ImageContext imageContext =
				BitmapManaged.ImageContext.Clone() as ImageContext;
			imageContext.ImageInfo.Frame = frameModN;
			imageContext.ImageInfo.SourceSwappedXY =
				Modification == RotateFlipModifications.RotateLeft90 ||
				Modification == RotateFlipModifications.RotateRight90;

			BitmapManaged.CopyFrom(
				bitmapOrg,
				imageContext);
		}
	} 
	catch(Exception ex)
	{
		// Exceptions thrown while copying, rearranging or writing back pixels go to the requester
		// with the original exception attached.
		eh.ExceptionRequest("BitmapManagedTool_RotateFlip_Extensions.Apply:" +
			" Exception modifying bitmap.", ex);
	} 

	return true;
}

/// <summary>
/// Maps to System.Drawing's RotateFlipType, whose rotations are clockwise, so a left quarter turn
/// becomes Rotate270FlipNone. FlipVertical is expressed as Rotate180FlipX, which has the same value
/// as RotateNoneFlipY. Unlisted values return (RotateFlipType)(-1).
/// </summary>
public static RotateFlipType ToRotateFlipType(this RotateFlipModifications RotateFlipModification) 
{
	switch (RotateFlipModification)
	{

		case RotateFlipModifications.Rotate180:
			return RotateFlipType.Rotate180FlipNone;

		case RotateFlipModifications.RotateLeft90:
			return RotateFlipType.Rotate270FlipNone;

		case RotateFlipModifications.RotateRight90:
			return RotateFlipType.Rotate90FlipNone;

		case RotateFlipModifications.FlipHorizontal:
			return RotateFlipType.RotateNoneFlipX;

		case RotateFlipModifications.FlipVertical:
			return RotateFlipType.Rotate180FlipX;

		case RotateFlipModifications.NoFlipNoRotation:
			return RotateFlipType.RotateNoneFlipNone;
	}
	return (RotateFlipType)(-1);
}
#endregion

#region SliderToolTip
/// <summary>
/// Labels for the tooltip modes; unlisted values use the enum name.
/// </summary>
public static string DisplayName(
	this SliderToolTip SliderToolTip)
{
	switch (SliderToolTip)
	{

		case SliderToolTip.none:
			return "None";

		case SliderToolTip.FormatedNumber:
			return "Formated number";

		case SliderToolTip.FullNumber:
			return "All digits";

		case SliderToolTip.FormatedNumberAndRange:
			return "Formated number and range";

		case SliderToolTip.FullNumberAndRange:
			return "All digits and range";
	}
	return SliderToolTip.ToString();
}
#endregion

#region TabAlignment
/// <summary>
/// Tab alignment labels equal the enum names, with the same fallback.
/// </summary>
public static string DisplayName(
	this TabAlignment Alignment)
{
	switch (Alignment)
	{
		case TabAlignment.Bottom:
			return "Bottom";
		case TabAlignment.Top:
			return "Top";
		case TabAlignment.Left:
			return "Left";
		case TabAlignment.Right:
			return "Right";
	}
	return Alignment.ToString();
}



/// <summary>
/// Top and bottom reuse the side icons rendered with a 90° clockwise turn: Bottom is the
/// left-hinged icon turned, Top is the right-hinged one turned. Unlisted values render the Empty
/// icon.
/// </summary>
public static Bitmap ToIconBitmap(
	this TabAlignment   Alignment,
	IconSize Size)
{
	switch (Alignment)
	{

		case TabAlignment.Bottom:
			return Icons.PreDef.TabTextOnlyHingedLeft
				.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);

		case TabAlignment.Top:
			return Icons.PreDef.TabTextOnlyHingedRight
				.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);

		case TabAlignment.Left:
			return Icons.PreDef.TabTextOnlyHingedRight
				.ToBitmap(Size);

		case TabAlignment.Right:
			return Icons.PreDef.TabTextOnlyHingedLeft
				.ToBitmap(Size);
	}
	return Icons.PreDef.Empty
		.ToBitmap(Size);
}



public static string Description(
	this TabAlignment   Alignment)
{
	switch (Alignment)
	{
		case TabAlignment.Bottom:
			return "Aligns tab labels at bottom";
		case TabAlignment.Top:
			return "Aligns tab labels at top";
		case TabAlignment.Left:
			return "Aligns tab labels at left";
		case TabAlignment.Right:
			return "Aligns tab labels at right";
	}
	return Alignment.ToString();
}
#endregion

#region TrackBarSliderShapes
/// <summary>
/// Labels for slider shapes; unlisted values use the enum name.
/// </summary>
public static string DisplayName(
	this TrackBarSliderShapes Shape)
{
	switch (Shape)
	{
		case TrackBarSliderShapes.Dull:
			return "Dull";
		case TrackBarSliderShapes.Regular:
			return "Regular";
		case TrackBarSliderShapes.Sharp:
			return "Sharp";
		case TrackBarSliderShapes.VerySharp:
			return "Very sharp";
	}
	return Shape.ToString();
}
 


/// <summary>
/// Icon for each slider shape; other values get the Empty icon.
/// </summary>
public static Icon ToIcon(this TrackBarSliderShapes Shape)
{
	switch (Shape)
	{
		case TrackBarSliderShapes.Dull:
			return Icons.PreDef.SliderDull;
		case TrackBarSliderShapes.Regular:
			return Icons.PreDef.SliderRegular;
		case TrackBarSliderShapes.Sharp:
			return Icons.PreDef.SliderSharp;
		case TrackBarSliderShapes.VerySharp:
			return Icons.PreDef.SliderVerySharp;
	}
	return Icons.PreDef.Empty;
}
 
#endregion

#region ScannerHeader and SourceInfo

/// <summary>
/// Copies the manufacturer, product name and full-frame size into a new SourceInfo, with Id set to
/// int.MaxValue instead of its default. A null header gives null.
/// </summary>
public static SourceInfo ToSourceInfo(
	this ScannerHeader	Header)
{
	if (Header == null)
		return null;

	return new SourceInfo()
	{
		Manufacturer = Header.Manufacturer,
		ProductName = Header.ProductName,
		FrameHeight = Header.FullFrame.Height,
		FrameWidth = Header.FullFrame.Width,
		Id = int.MaxValue
	};
}

/// <summary>
/// This method and IsNullOrNotValid are exact complements: for any header, exactly one of them is
/// true.
/// </summary>
public static bool IsNotNullAndValid(
	this ScannerHeader	Header)
{
	return Header != null && Header.IsValid;
}

public static bool IsNullOrNotValid(
	this ScannerHeader	Header)
{
	return Header == null || !Header.IsValid;
}



/// <summary>
/// Reverse of ToSourceInfo for the four shared fields; the constructor takes width before height.
/// Id has no counterpart, so a round trip through ScannerHeader comes back with Id set to
/// int.MaxValue.
/// </summary>
public static ScannerHeader ToScannerHeader(
	this SourceInfo	SourceInfo)
{
	if (SourceInfo == null)
		return null;

	return new ScannerHeader(
		SourceInfo.Manufacturer,
		SourceInfo.ProductName,
		SourceInfo.FrameWidth,
		SourceInfo.FrameHeight);
}



/// <summary>
/// A SourceInfo counts as empty when Compare ranks it equal to a freshly constructed instance, so
/// emptiness depends on whichever fields Compare examines.
/// </summary>
public static bool IsNullOrEmpty(
	this SourceInfo	SourceInfo)
{
	if (SourceInfo == null)
		return true;

	return SourceInfo.Compare(new SourceInfo(), SourceInfo) == 0;
}

#endregion
}
}
