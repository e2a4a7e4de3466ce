/*
 * Produces sensitivity data by running one bitmap comparison for each generated parameter. The
 * abstract generator holds the parameter type, its unit range (0 to 1 in the type's unit by
 * default), a reference value, a single value and the interpolation mode, and serializes them with
 * version-dependent defaults. The generic subclass gets a TParameter array from
 * SensitivityParameterArray, checks it and calls Compare for each entry. Compare maps the
 * reference against the registered client and falls back to MapFull when Map returns null.
 * BitmapManagedComparerSensitivityDataBlock groups the resulting data arrays with the mapping, the
 * generator and the settings, and builds their display names under static NamingFlag switches that
 * all blocks share.
 */
namespace BasicsWinCtrl
{

	using Basics;
	using Numerics;
	using System;
	using System.Drawing;
	public abstract class BitmapManagedComparerSensitivityDataGenerator : UserInterfaceItemExceptionRequester, ICloneable, IRecurSerializable, IEqualContentComparer<BitmapManagedComparerSensitivityDataGenerator>
	{

		const int										ClassVersion = 3;														// Serialize
		public const string								ToolStripItemSensitivityTag					= "Sensitivity";						
		/// <summary>
		/// Gives untyped access to the parameters; the generic subclass returns the result of
		/// SensitivityParameterArray unchanged.
		/// </summary>
		public abstract BitmapManagedComparerSensitivityData.IParameter[] SensitivityParameterObjects(double ParameterValue, int Length);
		/// <summary>
		/// Takes the first UnitAttribute on the type and resolves it through
		/// UnitAttribute.UnitIdPreDef, with UnitId.NoneSiOnly as the fallback. A null type, or one
		/// without the attribute, also yields NoneSiOnly.
		/// </summary>
		public static IUnitId ParameterTypeToUnitId(Type ParameterType)
		{
			IUnitId										ParameterUnitId									= UnitId.NoneSiOnly;
			if (ParameterType != null && ParameterType.AttributeAssigned<UnitAttribute>())
			{
				UnitAttribute[]							Units											= ParameterType.Attribute<UnitAttribute>();
				UnitAttribute							ua												= Units[0];
				ParameterUnitId													= UnitAttribute.UnitIdPreDef(ua, UnitId.NoneSiOnly);
			}
			return ParameterUnitId;
		}

		const double									ParameterRefValueDefault					= 0.0;											// Serialize

		/// <summary>
		/// ParameterType is set only here and in the copy constructor. It is not serialized, so a
		/// restored generator gets it from the constructor that created it. ParameterSingleValue is
		/// not set here and starts at 0.
		/// </summary>
		public BitmapManagedComparerSensitivityDataGenerator(Type SensitivityParameterType)
		{
			ParameterType												= SensitivityParameterType;
			IUnitId													ParameterUnitId								= ParameterTypeToUnitId(SensitivityParameterType);
			// The default range runs from 0 to 1, expressed in the unit of the parameter type.
			ParameterUnitRange											= new UnitRangeScalar(RangeScalar.Zero2One, ParameterUnitId);
			this.ParameterRefValue										= ParameterRefValueDefault;	
			this.ModificationHashCode									= int.MinValue;
			// New generators use BiLinear, whereas data stored before version 3 loads as
			// NearestPixel.
			this.BitmapInterpolationMode								= BitmapInterpolationMode.BiLinear;	
		}
		/// <summary>
		/// Copies the type, a CloneSmart copy of the range, both values and the interpolation mode.
		/// The modification hash code and names are not copied and keep their property defaults.
		/// </summary>
		public BitmapManagedComparerSensitivityDataGenerator(BitmapManagedComparerSensitivityDataGenerator From) : base(From)
		{

			ParameterType												= From.ParameterType;											
			ParameterUnitRange											= From.ParameterUnitRange.CloneSmart();										
			ParameterRefValue											= From.ParameterRefValue;	
			ParameterSingleValue										= From.ParameterSingleValue;	
			BitmapInterpolationMode										= From.BitmapInterpolationMode;	

		}
		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)            
		{                                                                               
			prefix											+= "_";

			// Version 3 layout: key 10 holds the range, 11 the reference value, 12 the single
			// value and 13 the interpolation mode. ParameterType is not written.
			info.AddValue(prefix + 0.ToString(),			ClassVersion);
			info.AddValue(prefix + 10.ToString(),			ParameterUnitRange);
			info.AddValue(prefix + 11.ToString(),			ParameterRefValue);
			info.AddValue(prefix + 12.ToString(),			ParameterSingleValue);
			info.AddValue(prefix + 13.ToString(),			BitmapInterpolationMode);
		}                                                                               
		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)            
		{                                                                               
			prefix											+= "_";
			
			// The stored version decides which keys exist. Example: data written at version 1
			// takes ParameterRefValue from key 11, sets ParameterSingleValue to the range maximum
			// (1 for the default 0 to 1 range) and uses NearestPixel. Version 0 data also gets
			// ParameterRefValue 0.0.
			int												ClassVersion = info.GetInt32				(prefix + 0.ToString());
			ParameterUnitRange								= info.GetValue<UnitRangeScalar>			(prefix + 10.ToString());
			ParameterRefValue								= ClassVersion >= 1 ? info.GetDouble			(prefix + 11.ToString())	: ParameterRefValueDefault;
			// The range must be read first, because older versions derive this value from its Max.
			ParameterSingleValue							= ClassVersion >= 2 ? info.GetDouble			(prefix + 12.ToString())	: ParameterUnitRange.Max;
			BitmapInterpolationMode							= ClassVersion >= 3 ? (BitmapInterpolationMode)info.GetInt32(prefix + 13.ToString())	: BitmapInterpolationMode.NearestPixel;

		}
		public virtual object Clone()                                                   
		{                                                                               
			// Creates the copy through ClassExtensions.New, using the runtime type both as the
			// type to create and as the only argument type, with this as the argument.
			return ClassExtensions.New(GetType(), new Type[]{GetType()},new object[]{this});		
		}                                                                               
		/// <summary>
		/// Two generators are equal when their user-interface item parts match and their parameter
		/// type and unit range match. The reference value, single value and interpolation mode are
		/// not compared, and a null argument is never equal.
		/// </summary>
		public virtual bool SameAs(BitmapManagedComparerSensitivityDataGenerator Object)	
		{                                                                               
			if (Object == null)													return	false;	
			if (!ClassExtensions.SameAs((IUserInterfaceItem)this, (IUserInterfaceItem)Object))	return	false;	
			if (ParameterType							!= Object.ParameterType					||
				!ParameterUnitRange_.SameAs(Object.ParameterUnitRange))								return	false;	
			return	true;
		}
		public Type								ParameterType						{ get; private set; }
		public virtual int						ModificationHashCode				{ get; protected set; }
		public virtual string					ModificationDisplayName				{ get; protected set; }
		public virtual string					ModificationDisplayShortName		{ get; protected set; }
		/// <summary>Short name of the generator type (its DisplayShortName), used in the display names of the sensitivity data.</summary>
		public virtual string					ShortName							{ get { return GetType().DisplayShortName(); } }
		UnitRangeScalar							ParameterUnitRange_;															
		/// <summary>
		/// Virtual; the base getter and setter only pass the value through the backing field, and
		/// SameAs reads that field directly.
		/// </summary>
		public virtual UnitRangeScalar			ParameterUnitRange													
		{																														
			get																													
			{																													
				return ParameterUnitRange_;																						
			}																													
			set																													
			{																													
				ParameterUnitRange_	= value;																					
			}																													
		}																														
		public virtual double					ParameterSingleValue				{ get; protected set; }										
		public virtual double					ParameterRefValue					{ get; protected set; }										
		/// <summary>
		/// Runs once for the reference, the client bitmaps with the applied and comparison
		/// registrations, and the frame. The base only raises ReferenceIntializationInvoked, so an
		/// override raises that event only if it calls the base.
		/// </summary>
		public virtual void ReferenceIntialization(BitmapManaged Reference, BitmapManaged ClientUnregisteredApplied, CoordinateSystemF CoordinateSystemRegistrationApplied, 
				BitmapManaged ClientUnregisteredComparison, CoordinateSystemF CoordinateSystemRegistrationComparison, 
				BitmapRegionSelector Reference_Frame)											
		{
			// Raises the event with this as sender and EventArgs.Empty, and only when a handler is
			// attached.
			if (ReferenceIntializationInvoked != null) ReferenceIntializationInvoked(this, EventArgs.Empty);
		}
		public event EventHandler ReferenceIntializationInvoked;
		public virtual BitmapInterpolationMode	BitmapInterpolationMode				{ get; set; }	
		public abstract BitmapComparerData		Compare(BitmapManagedComparerSensitivityData.IParameter ParameterObject, 
														IBitmapComparerMapping BitmapComparerMapping, 
														IBitmapF Reference_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Reference_Range, 
														IBitmapF ClientUnregistered_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregistered_Range, 
														BitmapRegionSelector Reference_Frame, 
														CoordinateSystemF CoordinateSystemRegistration,
														BitmapInterpolationMode BitmapInterpolationMode,
														ProgressEventHandler ProgressEventHandler);
		public abstract BitmapManagedComparerSensitivityData SensitivityData(double ParameterValue, int Length, 
														IBitmapComparerMapping BitmapComparerMapping, 
														IBitmapF Reference_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Reference_Range, 
														IBitmapF ClientUnregistered_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregistered_Range, 
														BitmapRegionSelector Reference_Frame, 
														CoordinateSystemF CoordinateSystemRegistration,
														BitmapInterpolationMode BitmapInterpolationMode,
														ProgressEventHandler ProgressReport);
		public abstract BitmapManagedComparerSensitivityData SensitivityDataNewObject();
	}
	public abstract class BitmapManagedComparerSensitivityDataGenerator<TParameter> : BitmapManagedComparerSensitivityDataGenerator
		where TParameter : class, BitmapManagedComparerSensitivityData.IParameter, new()
	{
		public static IUnitId ParameterUnitId															{ get { return ParameterTypeToUnitId(typeof(TParameter)); } }
		public abstract TParameter[]			SensitivityParameterArray(double ParameterValue, int Length);
		public BitmapManagedComparerSensitivityDataGenerator() : base(typeof(TParameter))
		{

        }
		public BitmapManagedComparerSensitivityDataGenerator(BitmapManagedComparerSensitivityDataGenerator<TParameter> From) : base(From)
		{

        }
		public override BitmapManagedComparerSensitivityData.IParameter[] SensitivityParameterObjects(double ParameterValue, int Length)
		{
			TParameter[]												Parameters										= SensitivityParameterArray(ParameterValue, Length);
			return																														Parameters;
		}
		public override BitmapComparerData	Compare(BitmapManagedComparerSensitivityData.IParameter ParameterObject, IBitmapComparerMapping BitmapComparerMapping, IBitmapF Reference_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Reference_Range, IBitmapF ClientUnregistered_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregistered_Range, BitmapRegionSelector Reference_Frame, CoordinateSystemF CoordinateSystemRegistration, BitmapInterpolationMode BitmapInterpolationMode, ProgressEventHandler ProgressEventHandler)
		{
			// Links the untyped overload to the typed one. A null parameter, or one of another
			// type, makes this return null rather than throw.
			if (ParameterObject is TParameter)
				   return	Compare(ParameterObject as TParameter, BitmapComparerMapping, Reference_BitmapF, Reference_Range, ClientUnregistered_BitmapF, ClientUnregistered_Range, Reference_Frame, CoordinateSystemRegistration, BitmapInterpolationMode, ProgressEventHandler);
			else return	null;
		}
		public virtual BitmapComparerData	Compare(TParameter ParameterObject, IBitmapComparerMapping BitmapComparerMapping, IBitmapF Reference_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Reference_Range, IBitmapF ClientUnregistered_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregistered_Range, BitmapRegionSelector Reference_Frame, CoordinateSystemF CoordinateSystemRegistration, BitmapInterpolationMode BitmapInterpolationMode, ProgressEventHandler ProgressEventHandler)
		{
		// The client is first resampled into the reference frame with CoordinateSystemRegistration
		// and the given interpolation mode, and then mapped against the reference over the given
		// ranges.
		BitmapComparerData	BitmapComparerData							= BitmapComparerMapping.Map(Reference_BitmapF, Reference_Range, BitmapComparerMappingBase.ClientRegistered(Reference_BitmapF, ClientUnregistered_BitmapF, CoordinateSystemRegistration, BitmapInterpolationMode), ClientUnregistered_Range, Reference_Frame, ProgressEventHandler);
		// When Map returns null, MapFull runs with the unregistered client and the registration
		// itself; it does not receive the interpolation mode.
		if (BitmapComparerData == null)
			{
				BitmapComparerData										= BitmapComparerMapping.MapFull(Reference_BitmapF, Reference_Range, ClientUnregistered_BitmapF, ClientUnregistered_Range, Reference_Frame, CoordinateSystemRegistration, ProgressEventHandler);
			}
			return	BitmapComparerData;
		}
		public override BitmapManagedComparerSensitivityData SensitivityData(double ParameterValue, int Length, IBitmapComparerMapping BitmapComparerMapping, IBitmapF Reference_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Reference_Range, IBitmapF ClientUnregistered_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregistered_Range, BitmapRegionSelector Reference_Frame, CoordinateSystemF CoordinateSystemRegistration, BitmapInterpolationMode BitmapInterpolationMode, ProgressEventHandler ProgressReport)
		{
		// Builds the result object, fills its Parameters and runs one Compare per parameter, in
		// array order, all reporting to the same progress handler.
		BitmapManagedComparerSensitivityData<TParameter>						SensitivityData							= new BitmapManagedComparerSensitivityData<TParameter>();
			SensitivityData.Parameters											= SensitivityParameterArray(ParameterValue, Length);
			// Length is replaced by the real array length, with a floor of 1, so the caller's
			// Length only reaches SensitivityParameterArray. Example: 5 parameters give Length 5,
			// while an empty array gives Length 1, which the check below rejects because 0 differs
			// from 1.
			Length																= SensitivityData.Parameters.LengthSafe().Max(1);
		// Also rejects any null entry: 5 entries with one null give a count of 4, which differs
		// from 5.
		if (SensitivityData.Parameters.LengthSafe() != Length || !(SensitivityData.Parameters.CountNoneNull() == Length))
			{
				// The "requested Length" in the message is the recomputed value, not the argument.
				// After reporting, the method returns null instead of partial data.
				ExceptionRequest(GetType().Name+".SensitivityData: Parameter array length mismatch, " +
					"requested Length=" + Length.ToString() + 
					", Parameters.Length=" + SensitivityData.Parameters.LengthSafe().ToString() + ".");
				return										null;
			}
			// BitmapComparerData[s] belongs to Parameters[s]. An entry is null when both Map and
			// MapFull return null.
			SensitivityData.BitmapComparerData									= new BitmapComparerData[Length];
			for (int s = 0; s < Length; s++)
			{
				SensitivityData.BitmapComparerData[s]							= Compare(SensitivityData.Parameters[s], BitmapComparerMapping, Reference_BitmapF, Reference_Range, ClientUnregistered_BitmapF, ClientUnregistered_Range, Reference_Frame, CoordinateSystemRegistration, BitmapInterpolationMode, ProgressReport);
			}
			return																SensitivityData;
		}
		public override BitmapManagedComparerSensitivityData SensitivityDataNewObject()
		{
			// Returns an empty data object whose parameter type is TParameter and whose Parameters
			// is null.
			return																new BitmapManagedComparerSensitivityData<TParameter>();
		}
	}

	/// <summary>
	/// Links one series of sensitivity results, and a reference series, to the mapping, filter,
	/// generator, resolution and projection settings that describe them.
	/// </summary>
	public class BitmapManagedComparerSensitivityDataBlock
	{
		/// <summary>
		/// Each flag that is switched on adds one part to the name built by DisplayNameDefault.
		/// </summary>
		public enum NamingFlags
		{
			Tolerance,
			Distance,
			ThresholdMin,
			Modification,
			ReferenceBitmapProjectionMode,
			Colors,
		}
		/// <summary>
		/// Because this is static, changing a flag affects the names of every block built
		/// afterwards. The static constructor switches on only Tolerance.
		/// </summary>
		public static ArrayOfAnyType<NamingFlags, bool>						NamingFlag											= new ArrayOfAnyType<NamingFlags, bool>();
		static BitmapManagedComparerSensitivityDataBlock()
		{
			NamingFlag[NamingFlags.Tolerance]								= true;
		}
		public BitmapManagedComparerSensitivityData[]						SensitivityDataRef									{ get; set; }																					
		public BitmapManagedComparerSensitivityData[]						SensitivityData										{ get; set; }																					

		/// <summary>
		/// Gives one value per data object: the AbsAve of its parameter values. The statistics
		/// properties below use Ave instead, so the two differ when parameters are negative.
		/// </summary>
		public double[]														ParameterValues										{ get { return SensitivityData.Convert<BitmapManagedComparerSensitivityData, double>(sdx => sdx.ParameterStatistics.AbsAve); } }		
		public double[]														ParameterValuesRef									{ get { return SensitivityDataRef.Convert<BitmapManagedComparerSensitivityData, double>(sdx => sdx.ParameterStatistics.AbsAve); } }		
		public ArrayStatistics												ParameterValueStatistics							{ get { return SensitivityData.Statistics<BitmapManagedComparerSensitivityData>(sdx => sdx.ParameterStatistics.Ave); } }			
		public ArrayStatistics												ParameterValueRefStatistics							{ get { return SensitivityDataRef.Statistics<BitmapManagedComparerSensitivityData>(sdx => sdx.ParameterStatistics.Ave); } }			

		/// <summary>
		/// Passes ColorsRGB.xxx, which the colour condition excludes, so this overload never adds
		/// channel names.
		/// </summary>
		public static string												DisplayNameDefault(BitmapManagedComparerSensitivityDataBlock sdb, IUnitSystem UnitSystem)
		{
			return																DisplayNameDefault(sdb, UnitSystem, ColorsRGB.xxx);
		}
		public static string												DisplayNameDefault(BitmapManagedComparerSensitivityDataBlock sdb, IUnitSystem UnitSystem, ColorsRGB Colors)
		{
			BitmapComparerParameter												BitmapComparerParameter							= sdb.BitmapComparerMapping.Parameter;
			// The absolute or relative mapping range, together with its matching unit on the next
			// line, provides only the Min= part.
			Basics.IRangeScalar													ReferenceMappingRange							= BitmapComparerParameter.ReferenceMappingRangeIsAbsolute ? BitmapComparerParameter.ReferenceMappingRangeAbsolute : BitmapComparerParameter.ReferenceMappingRangeRelative;
			Basics.IUnitId														ReferenceMappingRangeUnitId						= BitmapComparerParameter.ReferenceMappingRangeIsAbsolute ? BitmapComparerParameter.ToleranceReferenceUnitId		: UnitId.RelativeValue;
			// Example with only Tolerance switched on and dependency type SensitivityParameter:
			// "<mapping short name> vs <Generator> Tol=<tolerance>". With any other dependency
			// type the part after "vs" becomes "<Dependency>, <Generator>=<average parameter
			// value>", in the unit of the generator's range.
			string																BitmapComparerDisplayName						= sdb.BitmapComparerMapping.ShortName + 
				(NamingFlag[NamingFlags.Colors] && ClassExtensions.IsRegularRGB(Colors) && Colors != ColorsRGB.xxx && Colors.IsRegularRGB() ? " " + (ClassExtensions.ToColorChannels(Colors).Convert<ColorChannel, string>(ccx => ccx.DisplayShortName()).Concat()) : string.Empty) + " vs " + 
				(sdb.SensitivityDependencyType != BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.SensitivityParameter ? 
					sdb.SensitivityDependencyType.ToParameterType().DisplayShortName(sdb.BitmapComparerMapping.BitmapComparerDataUnitId).CapitalizeFirst() + ", " + sdb.DataGenerator.ShortName.CapitalizeFirst() + "=" + Unit.UnitStringFromSI(sdb.ParameterValueStatistics.Ave, UnitSystem[sdb.DataGenerator.ParameterUnitRange.UnitId]) : 
					sdb.DataGenerator.ShortName.CapitalizeFirst());
			if (NamingFlag[NamingFlags.Modification] && !sdb.DataGenerator.ModificationDisplayShortName.IsNullOrTrimmedEmpty())
			{
				BitmapComparerDisplayName																			+= " Mod=" + sdb.DataGenerator.ModificationDisplayShortName;
			}
			// The tolerance is left out when the series depends on tolerance, so the name does not
			// show one fixed value for a quantity that varies.
			if (NamingFlag[NamingFlags.Tolerance] && (sdb.SensitivityDependencyType != BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.Tolerance))
			{
				BitmapComparerDisplayName																			+= " Tol=" + Unit.UnitStringFromSI(BitmapComparerParameter.Tolerance, UnitSystem[UnitId.RelativeError]);
			}
			// Distance is added only for distance-based comparer parameters, and not when the
			// series depends on distance.
			if (NamingFlag[NamingFlags.Distance] &&
				BitmapComparerParameter			is BitmapComparerParameterDistance &&
				sdb.SensitivityDependencyType != BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.Distance)
			{
				BitmapComparerDisplayName																			+= " Dis=" + Unit.UnitStringFromSI((BitmapComparerParameter as BitmapComparerParameterDistance).Distance, UnitSystem[UnitId.LengthSmall]);
			}
			if (NamingFlag[NamingFlags.ThresholdMin])
			{
				BitmapComparerDisplayName																			+= " Min=" + Unit.UnitStringFromSI(ReferenceMappingRange.Min, UnitSystem[ReferenceMappingRangeUnitId]);
			}
			if (NamingFlag[NamingFlags.ReferenceBitmapProjectionMode])
			{
				BitmapComparerDisplayName																			+= " Client=" + sdb.ReferenceBitmapProjectionMode.DisplayShortName();
			}
			return																BitmapComparerDisplayName;
		}
		public System.Guid		Guid { get; set; }
		public string			DisplayName { get; set; }
		/// <summary>
		/// A new block starts active with no preferred colour.
		/// </summary>
		public bool				Active												= true;
		public Color			ColorPreference										= Color.Empty;
		public IBitmapComparerMapping							BitmapComparerMapping { get; set; }
		public IBitmapFConvolution	BitmapConvolutionFilter	{ get; set; }
		public BitmapManagedComparerSensitivityDataGenerator	DataGenerator { get; set; }
		public PointF			ReferenceResolutionDpi { get; set; }
		public Size				ReferenceSizePix { get; set; }
		public int				SensitivityParameterPointsMax { get; set; }
		public BitmapManagedComparerSensitivityData.SensitivityDependencyTypes	SensitivityDependencyType { get; set; }
		public BitmapManagedComparerSensitivityData.ReferenceBitmapProjectionModes	ReferenceBitmapProjectionMode { get; set; }
		public BitmapInterpolationMode												BitmapInterpolationMode { get; set; }
		/// <summary>
		/// Average number of comparison results per data object, taken from each object's
		/// BitmapComparerData_Length.
		/// </summary>
		public double			SensitivitySamplesPerParameter															{ get { return	SensitivityData.Convert<BitmapManagedComparerSensitivityData, double>(csdx => csdx.BitmapComparerData_Length).Statistics().Ave; } }
	}
}
