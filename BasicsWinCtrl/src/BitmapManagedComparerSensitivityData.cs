/*
 * Holds the results of a bitmap comparer sensitivity run: one BitmapComparerData per sensitivity
 * parameter, plus the value, unit and type of the quantity the run depends on. The abstract base
 * keeps the result array and the dependency fields. The generic subclass adds the typed Parameters
 * array and exposes it as ParameterObjects, from which the parameter values and statistics are
 * derived. Each level serializes under the incoming prefix plus "_", writes a class version at key
 * 0, and the generic level hands its extended prefix on to the base.
 * BitmapManagedComparerSensitivityDataParameter is a plain parameter that carries one double.
 */
namespace BasicsWinCtrl
{
	using Basics;
	using Numerics;
	using System;

	public abstract class BitmapManagedComparerSensitivityData : ICloneable, IRecurSerializable
	{
		/// <summary>
		/// Each parameter reduces to one double, which ParameterValues, ParameterStatistics and the
		/// display texts all read.
		/// </summary>
		public interface IParameter : ICloneable, IRecurSerializable { double ParameterValue { get; } }
		public const SensitivityDependencyTypes SensitivityDependencyTypeDefault = SensitivityDependencyTypes.SensitivityParameter;
		/// <summary>
		/// The numbers are explicit and not contiguous because the type is stored as an int under
		/// key 14 and cast back on load, so renumbering a member changes the meaning of stored
		/// data.
		/// </summary>
		public enum SensitivityDependencyTypes
		{
			SensitivityParameter = 101,
			Tolerance = 0,
			Distance = 1,
			ClientNoiseAbsolute = 5,
			ClientNoiseRelative = 6,
			ClientSmoothing = 8,
			ReferenceResolution = 4,
			ClientResolution = 7,
		}
		public const SensitivityValueTypes SensitivityValueTypeDefault = SensitivityValueTypes.PassingRate;
		public enum SensitivityValueTypes
		{
			PassingRate,
			Mean,
			StdDev,
			FailingRate,
			FailingRateNeg,
			FailingRatePos,
			PassedPixels,
			FailedPixels,
		}
		public static SensitivityValueModes SensitivityValueModeDefault = SensitivityValueModes.Sensitivity;
		public enum SensitivityValueModes
		{
			Sensitivity, 
			DifferentialValue,
			AbsoluteDifferentialValue,
			AbsoluteValue,
			ReferenceValue,
			DifferentialArgument,
			AbsoluteArgument,
			ReferenceArgument,
		}
		public static ReferenceBitmapProjectionModes ReferenceBitmapProjectionModeDefault = ReferenceBitmapProjectionModes.Client;
		public enum ReferenceBitmapProjectionModes
		{
			Client,
			ProjectedWithClientResolution,
			ProjectedWithReferenceResolution,
			NonProjectedWithClientResolution,
			NonProjectedWithReferenceResolution,
		}
		public const int ClassVersion = 0;																														       // Serialize
		/// <summary>
		/// Cache for ParameterUnitId. The copy constructor does not copy it, so a copy works it out
		/// again from SensitivityParameterType on first read.
		/// </summary>
		IUnitId									ParameterUnitId_;
		public abstract object Clone();
		public BitmapManagedComparerSensitivityData(Type SensitivityParameterType)
		{
			this.SensitivityParameterType				= SensitivityParameterType;
		}
		/// <summary>
		/// Copies the parameter type and passes the result array through CloneArray; the dependency
		/// value, unit and type are not copied and keep their defaults.
		/// </summary>
		public BitmapManagedComparerSensitivityData(BitmapManagedComparerSensitivityData From)
		{
			this.SensitivityParameterType				= From.SensitivityParameterType;
			this.BitmapComparerData							= From.BitmapComparerData.CloneArray();
		}
		public virtual void					GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)            
		{
			// The added "_" keeps each level's keys apart. A subclass that extends "p" to "p_"
			// makes this method write "p__0" to "p__14" next to the subclass's own "p_0" and
			// "p_12", so the two key-12 entries do not collide.
			prefix											+= "_";

			info.AddValue(prefix + 0.ToString(),					ClassVersion);
			info.AddValue(prefix + 10.ToString(),					SensitivityParameterType);
			info.AddValue(prefix + 11.ToString(),					BitmapComparerData);
			info.AddUnitId(prefix + 12.ToString(),					SensitivityDependencyUnitId);
			info.AddValue(prefix + 13.ToString(),					SensitivityDependencyValue);
			info.AddValue(prefix + 14.ToString(),					(int)SensitivityDependencyType);

		}
		public virtual void					SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)            
		{
			prefix											+= "_";

			// Keys 10 to 14 must match GetObjectData. The dependency type comes back as an int and
			// is cast to the enum without a range check.
			int												ClassVersion = info.GetInt32				(prefix + 0.ToString());
			SensitivityParameterType						= info.GetValue<Type>						(prefix + 10.ToString());
			BitmapComparerData								= info.GetValue<BitmapComparerData[]>		(prefix + 11.ToString());
			SensitivityDependencyUnitId						= info.GetUnitId							(prefix + 12.ToString());
			SensitivityDependencyValue						= info.GetDouble							(prefix + 13.ToString());
			SensitivityDependencyType						= (SensitivityDependencyTypes)info.GetInt32	(prefix + 14.ToString());

		}
		/// <summary>
		/// The private setter means only the constructors and SetObjectData can change the
		/// parameter type.
		/// </summary>
		public Type								SensitivityParameterType			{ get; private set; }
		public BitmapComparerData[]				BitmapComparerData					{ get; set; }
		public int								BitmapComparerData_Length 
		{ 
			get 
			{ 
				return BitmapComparerData.LengthSafe(); 
			} 
		}
		/// <summary>
		/// Resolves the unit once. It takes the first UnitAttribute declared directly on
		/// SensitivityParameterType (the false argument excludes inherited ones) and picks the
		/// predefined unit whose Name equals its UnitName. With no type or no attribute it falls
		/// back to UnitId.NoneSiOnly, so the getter never returns null, and the fallback is cached
		/// as well.
		/// </summary>
		public IUnitId							ParameterUnitId
		{
			get
			{

				if (ParameterUnitId_ == null)
				{
					if (SensitivityParameterType != null && SensitivityParameterType.AttributeAssigned <UnitAttribute>())
					{
						UnitAttribute[] Units							= (UnitAttribute[])SensitivityParameterType.GetCustomAttributes(typeof(UnitAttribute), false);
						if (Units.LengthSafe() > 0)
						{
							UnitAttribute ua							= Units[0];
							ParameterUnitId_							= UnitSystem.Predefined.Ids.First<IUnitId>(uix => uix.Name == ua.UnitName);
						}
					}
				}
                if (ParameterUnitId_ == null) ParameterUnitId_ = UnitId.NoneSiOnly;
				return ParameterUnitId_;
			}
		}
		/// <summary>
		/// The generic subclass returns its Parameters array here. The two derived properties below
		/// enumerate it again on every read.
		/// </summary>
		public abstract IParameter[]			ParameterObjects					{ get; }
		public double[]							ParameterValues						{ get { return ParameterObjects.Convert<IParameter, double>(px => px.ParameterValue); } }											
		public ArrayStatistics					ParameterStatistics					{ get { return ParameterObjects.Statistics<IParameter>(px => px.ParameterValue); } }											
		public double							SensitivityDependencyValue			{ get; set; }
		public IUnitId							SensitivityDependencyUnitId			{ get; set; }
		public SensitivityDependencyTypes		SensitivityDependencyType			{ get; set; }
	}

	public class BitmapManagedComparerSensitivityData<TParameter> : BitmapManagedComparerSensitivityData
		where TParameter : class, BitmapManagedComparerSensitivityData.IParameter, new()
	{
		public TParameter[]						Parameters;		
		public BitmapManagedComparerSensitivityData() : base(typeof(TParameter))
		{
			// A new instance has no parameters; the generator's SensitivityData assigns them
			// before running the comparisons.
			this.Parameters								= null;		
		}
		public BitmapManagedComparerSensitivityData(BitmapManagedComparerSensitivityData<TParameter> From) : base(From)
		{
			this.BitmapComparerData						= From.BitmapComparerData.CloneArray();
			// Parameters go through CloneArray in the same way as the results.
			this.Parameters								= From.Parameters.CloneArray();

		}
		public override void		GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix								+= "_";

			info.AddValue(prefix + 0.ToString(),	ClassVersion);
			// Writes Parameters; the base-class fields are written under the extended prefix.
			info.AddValue(prefix + 12.ToString(),	Parameters);
			base.GetObjectData(prefix, info, context);
		}
		public override void		SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix								+= "_";

			int									ClassVersion = info.GetInt32				(prefix + 0.ToString());
			// Parameters are read from key 12 under this level's prefix, and then the base reads
			// its own keys under the doubled prefix.
			Parameters							= info.GetValue<TParameter[]>				(prefix + 12.ToString());
			base.SetObjectData(prefix, info, context);
		}
		public override object Clone()
		{
			return new BitmapManagedComparerSensitivityData<TParameter>(this);
		}
		public override string ToString()
		{
			// Example: dependency value 0.5 and average parameter 0.2 give
			// "BitmapManagedComparerSensitivityData.DependencyValue=0.5 <unit>.ParameterValue=0.2
			// <unit>.Length=n". A null dependency unit prints "?" in place of its short name.
			return	typeof(BitmapManagedComparerSensitivityData).Name + ".DependencyValue=" + SensitivityDependencyValue.ToString() + " " + (SensitivityDependencyUnitId		!= null ? SensitivityDependencyUnitId.SI.ShortName	: "?") + 
					".ParameterValue=" + ParameterStatistics.Ave.ToString() + " " + (ParameterUnitId				!= null ? ParameterUnitId.SI.ShortName					: "?") + 
					".Length=" + BitmapComparerData_Length.ToString();
		}
		public override IParameter[] ParameterObjects																	
		{ 
			get 
			{ 
				return Parameters; 
			}
		}
	}
	/// <summary>
	/// ParameterUnitId and ParameterTypeToUnitId read this UnitAttribute to find the unit of this
	/// parameter type.
	/// </summary>
	[Unit("206128F8-F940-4663-B63C-EBB4EA39AAc3", "Relative value")]
	public class BitmapManagedComparerSensitivityDataParameter : ObjectBase, BitmapManagedComparerSensitivityData.IParameter			// Serialize
	{
		const int						ClassVersion									= 0;			// Serialize
		public BitmapManagedComparerSensitivityDataParameter() : base()
		{
		}
		public BitmapManagedComparerSensitivityDataParameter(BitmapManagedComparerSensitivityDataParameter From) : base(From)
		{
			ParameterValue = From.ParameterValue;
		}
		/// <summary>
		/// Builds the copy through ClassExtensions.New, using the runtime type both as the type to
		/// create and as the only argument type, with this as the argument.
		/// </summary>
		public virtual object Clone()                                                   
		{                                                                               
			return ClassExtensions.New(GetType(), new Type[]{GetType()},new object[]{this});		
		}                                                                               
		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)            
		{                                                                               
			// Writes key 0 for the version, key 10 for Origin (inherited from ObjectBase, stored
			// as a string) and key 12 for the value.
			prefix												+= "_";

			info.AddValue(prefix + 0.ToString(),				ClassVersion);
			info.AddValue(prefix + 10.ToString(),				Origin);
			info.AddValue(prefix + 12.ToString(),				ParameterValue);
		}                                                                               
		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)            
		{                                                                               
			prefix												+= "_";

			int													ClassVersion = info.GetInt32	(prefix + 0.ToString());
			Origin												= info.GetString				(prefix + 10.ToString());
			ParameterValue										= info.GetDouble				(prefix + 12.ToString());
		}                                                                               
		/// <summary>
		/// Only the copy constructor, SetObjectData or a subclass sets this; a new instance holds
		/// 0.
		/// </summary>
		public virtual double ParameterValue					{ get; protected set; }											
	}
}
