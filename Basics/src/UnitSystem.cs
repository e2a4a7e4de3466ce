namespace Basics {
	#region Using Directives

	using System;
	using System.Collections;
	using System.Resources;

	#endregion

	/// <summary>
	/// A class with basic metrical functions. Its function <see cref="UnitSystem.Predefined"/> defines the common SI-unit system.
	/// See also class Unit for default functionality.
	/// </summary>
	public class UnitSystem : ObjectBase, IUnitSystem, IRecurSerializable, System.ICloneable, IUnitSystemManager {

		#region private static access
		
		static IPathManager _pathManager = null;
		static IUnitSystem _default = null;

		/// <summary>
		/// Default gets its own copy built from a fresh Predefined system. No DefaultChange handler
		/// can be attached this early.
		/// </summary>
		static UnitSystem() {
			Default = ClassExtensions.CloneSmart<IUnitSystem>(Predefined);
		}

		#endregion

		/// <summary>
		/// Returns the global IPathManagerinstance using the singleton pattern. In count the first access is by a properties setter/getter.
		/// </summary>
		static public IPathManager PathManager {
			get {
				// The manager is created on first access with fixed names; later accesses return
				// the same instance.
				if (_pathManager == null) {
					_pathManager = new PathManager("UnitSys", "UnitPath", "Units", "Units");
				}
				return _pathManager;
			}
		}

		/// <summary>
		/// The unit system that is used by default in new <see cref="ObjectBase">ObjectBase</see> instances.
		/// </summary>
		static public IUnitSystem Default {
			get { return _default; }
			set {
				// Null never sticks: it is replaced by a newly built Predefined system.
				// DefaultChange fires on every assignment, even when the value is unchanged.
				if (value == null) {
					value = Predefined;
				}
				_default = value;
				if (DefaultChange != null) DefaultChange(typeof(UnitSystem), EventArgs.Empty);
			}
		}

		/// <summary>
		/// Fires when the Default preference has been changed. The UnitSystem Default has been changed.
		/// </summary>
		static public event EventHandler DefaultChange;

		/// <summary>
		/// A UnitSystem with all units from <see cref="Unit.Predefined">Unit.Predefined</see> - every SI, Bytes, Compass and Timezone included.
		/// </summary>
		static public IUnitSystem Predefined {
			// A new system with a new Guid is built on every access, holding clones of
			// Unit.Predefined. Changes to it therefore never reach the predefined units.
			get {
				IUnit[] pda = Unit.Predefined;
				IUnitSystem pd = new UnitSystem("Standard unit system");
				IUnitSystemManager usm = pd as IUnitSystemManager;
				for (int k = 0; k < pda.Length; k++) usm.Add(pda[k].Clone() as IUnit);
				return pd;
			}
		}

		/// <summary>
		/// A UnitSystem with all units from <see cref="Unit.Predefined">Unit.Predefined</see> - every SI, Bytes, Compass and Timezone included - with the Standards equal to the Units Standard.
		/// </summary>
		static private IUnitSystem Predefined_flat {
			// Unlike Predefined, this adds the predefined unit objects themselves, so changes to
			// them are shared.
			get {
				IUnit[] pda = Unit.Predefined;
				IUnitSystem pd = new UnitSystem("Standard unit system - flat");
				IUnitSystemManager usm = pd as IUnitSystemManager;
				for (int k = 0; k < pda.Length; k++) usm.Add(pda[k]);
				return pd;
			}
		}

		/// <summary>
		/// Resolves a array of IUnitId objects into a IUnit array over the indices of the Ids.
		/// </summary>
		/// <param name="UnitSystem">A IUnitSystem instance in which to search for the IUnitId objects.</param>
		/// <param name="Ids">The IUnitIds.</param>
		/// <returns>Returns an IUnit array.<para>If an IUnitId was not found, the IUnit object is constructing using the corresponding IUnitId.</para></returns>
		static public IUnit[] UnitsFromIds(IUnitSystem UnitSystem, params IUnitId[] Ids) {
			// A null Ids array gives an empty array. Ids that are not found get a new Unit with no
			// casts. The lookup marks ids as Used and may add units from Unit.Predefined to
			// UnitSystem.
			if (Ids == null) return new IUnit[0];
			else {
				IUnit[] Units = new IUnit[Ids.Length];
				for (int k = 0; k < Ids.Length; k++) {
					Units[k] = UnitSystem[Ids[k]];
					if (Units[k] == null) Units[k] = new Unit(Ids[k], new IUnitCast[0]);
				}
				return Units;
			}
		}

		/// <summary>
		/// Resolves an array of IUnitCast into an IUnit array over the IUnitCast.Ids of the .Indices
		/// </summary>
		/// <param name="UnitSystem">A IUnitSystem instance in which to search for the Unit.</param>
		/// <param name="UnitCasts"></param>
		/// <returns>Returns a IUnit array.<para>If an Unit was not found, the IUnit object is constructing using the corresponding IUnitCast.</para></returns>
		static public IUnit[] UnitsFromCasts(IUnitSystem UnitSystem, params IUnitCast[] UnitCasts) {
			// A null array gives an empty array, but a null element throws. A missing unit is
			// built from its cast: no extra casts if the cast matches the SI cast of its Id,
			// otherwise with that cast.
			if (UnitCasts == null) return new IUnit[0];
			else {
				IUnit[] Units = new IUnit[UnitCasts.Length];
				for (int k = 0; k < UnitCasts.Length; k++) {
					Units[k] = UnitSystem[UnitCasts[k].Id];
					if (Units[k] == null) {
						// construct a usable unit
						if (UnitCasts[k].Id.SI.SameAs(UnitCasts[k]))
							Units[k] = new Unit(UnitCasts[k].Id, UnitCasts[k].Format, new IUnitCast[0]); // SI only
						else
							Units[k] = new Unit(UnitCasts[k].Id, UnitCasts[k].Format, UnitCasts[k]); // Initialized with the provided cast, feature not SI
					}
				}
				return Units;
			}
		}

		/// <summary>
		/// Copys the marked standard references of the UnitSystemFrom to the marked standard references of UnitSystemTo.
		/// </summary>
		/// <param name="UnitSystemTo">The UnitSystem with new Unit.Standards defined by UnitSystemFrom.</param>
		/// <param name="UnitSystemFrom">The UnitSystem which defines the Unit.Standards for the UnitSystemTo.</param>
		static public void CopyUnitStandardsFrom(IUnitSystem UnitSystemTo, IUnitSystem UnitSystemFrom) {
			IUnitId Id;
			// Units returns a shallow array copy, so assigning Standard below changes the unit
			// objects held by UnitSystemTo.
			IUnit[] oldUnitsSys = UnitSystemTo.Units;
			IUnit[] newUnitsSys = UnitSystemFrom.Units;
			IUnit newUnit;
			for (int k = 0; k < oldUnitsSys.Length; k++) {
				Id = oldUnitsSys[k].Id;
				// Find corresponding new unit in the unit system from User settings:
				newUnit = newUnitsSys.First<IUnit>(ux => ux.Id.CompareTo(Id) == 0);
				// The standard is taken over only when the target unit has a cast with the same
				// ShortName. A non-SI standard marks the Id as Used, so it survives serialization
				// that keeps used units only.
				if (newUnit != null) {
					// Cast is in use (dimension of Base Id corresponds with dimension of standard cast).
					if (oldUnitsSys[k].IndexOf(newUnit.Standard.ShortName) >= 0) {
						// The standard unit (new) is also in use in the library (old).
						oldUnitsSys[k].Standard = oldUnitsSys[k][newUnit.Standard.ShortName];
						if (!oldUnitsSys[k].Standard.IsSI())
							oldUnitsSys[k].Id.Used = true;
					}
				}
			}
		}

		#region internal fields and serialization flags

		/// <summary>
		/// Only casts in use are serialized.
		/// </summary>
		public bool SerializeUsedUnitsOnly = true;
		/// <summary>
		/// If Units are already in the system, only casts in use are deserialized.
		/// </summary>
		public bool DeserializeUsedUnitsOnly = true;
		/// <summary>
		/// Reassigns units that are missing.
		/// </summary>
		public bool ReassignMissingUnits = true;

		#endregion

		#region private fields and constructors

		Guid Guid_;
		IUnit[] Units_;
		string Name_;

		/// <summary>
		/// Simple constructor, to be used in derived classes. Might be private to allow only predefined unit systems.
		/// </summary>
		public UnitSystem() {
			// Assigning Name through the setter gives a generated name and a Guid; the Guid is
			// then replaced again below.
			Name = null;
			Units_ = new IUnit[0];
			Guid_ = Guid.NewGuid();
		}

		/// <summary>
		/// Advanced constructor to create a unit system by hand.
		/// </summary>
		/// <param name="Name">The Library Name of the Unit System.</param>
		public UnitSystem(string Name) : this() { this.Name = Name; }

		/// <summary>
		/// A copy constructor, no file system changes happen.
		/// </summary>
		/// <param name="us">The unit system be copied to this instance.</param>
		public UnitSystem(UnitSystem us) {
			// Fields are copied directly so the Guid is kept; the Name setter would replace it.
			// The units array is shallow-copied, so both systems share the unit objects. The
			// serialization flags are not copied and start at their initializer values.
			Name_ = us.Name_;
			Guid_ = us.Guid_;
			Units_ = us.Units_.Clone() as IUnit[];
		}

		#endregion

		#region Recursive Serialization

		/// <summary>
		/// Serializes the object data of this UnitSystem instance into an ISerializationInfo object.
		/// </summary>
		/// <param name="prefix">prefix used to distinguish object IDs.</param>
		/// <param name="info">The information the writing will stored to.</param>
		/// <param name="context"></param>
		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix = prefix + "_";
			// Keys: prefix_1 holds the Guid as a string, prefix_2 the name and prefix_3 the units.
			// With SerializeUsedUnitsOnly, units whose Id.Used is false are not written.
			info.AddValue(prefix + 1, Guid_.ToString());
			info.AddValue(prefix + 2, Name_);
			if (SerializeUsedUnitsOnly) info.AddValue(prefix + 3, Units_.Filter(ux => ux.Id.Used));
			else info.AddValue(prefix + 3, Units_);
		}

		/// <summary>
		/// Whether Unit of the old deserialized system are kept and completed: Like <see cref="DeserializeUsedUnitsOnly"/>.
		/// </summary>
		/// <param name="prefix">prefix used to distinguish object IDs.</param>
		/// <param name="info">Information containing object data of a UnitSystem fitting with IUnitSystem</param>
		/// <param name="context"></param>
		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			IUnitId Id;
			prefix = prefix + "_";
			// Name_ is set directly so the loaded Guid is kept; the Name setter would replace it.
			Guid_ = new Guid(info.GetString(prefix + 1));
			Name_ = info.GetString(prefix + 2);
			IUnit[] loadedUnits = info.GetValue(prefix + 3, typeof(IUnit[])) as IUnit[];
			IUnit newUnit;
			// Used-only mode never grows Units_: loaded data is copied into existing used units
			// with a matching Id, and all other loaded units are dropped. Otherwise existing units
			// are kept, matches are overwritten and new ones are appended.
			if (DeserializeUsedUnitsOnly && (!Units_.IsNullOrEmpty())) {
				// Just keep used units from the current unit system:				
				IUnit[] oldUnitsUsed = Units_.Filter(ux => ux.Id.Used);
				if (oldUnitsUsed != null) {
					for (int k = 0; k < loadedUnits.Length; k++) {
						Id = loadedUnits[k].Id;
						newUnit = oldUnitsUsed.First<IUnit>(ux => ux.Id.CompareTo(Id) == 0);
						if (newUnit != null)
							RecurSerializable.Copy(newUnit, loadedUnits[k]);
					}// for casts
				}
			} else {
				// Accumulating system mode:
				ArrayList newUnit_list = new ArrayList();
				if (Units_ != null) newUnit_list.AddRange(Units_);
				for (int k = 0; k < loadedUnits.Length; k++) {
					Id = loadedUnits[k].Id;
					newUnit = Units_.First<IUnit>(ux => ux.Id.CompareTo(Id) == 0);
					if (newUnit != null) RecurSerializable.Copy(newUnit, loadedUnits[k]);
					else newUnit_list.Add(loadedUnits[k]);
				}
				Units_ = newUnit_list.ToArray(typeof(IUnit)) as IUnit[];
			}
		}

		#endregion

		#region IUnitSystem interface requirements

		/// <summary>
		/// The unique identifier of the instance.
		/// </summary>
		public Guid Guid { get { return Guid_; } }
		/// <summary>
		/// The list of units attached to the instance.
		/// </summary>
		public IUnit[] Units { get { if (Units_ == null) return new IUnit[0]; else return Units_.Clone() as IUnit[]; } }
		/// <summary>
		/// The IUnitId array of the instance.
		/// </summary>
		public IUnitId[] Ids { get { IUnitId[] Ids = new IUnitId[Units_.Length]; for (int k = 0; k < Ids.Length; k++) { Ids[k] = Units_[k].Id; } return Ids; } }

		/// <summary>
		/// Returns the position of an IUnitId object used by this instance.
		/// </summary>
		/// <param name="guid">The Guid of the IUnitId.</param>
		/// <returns>Returns an int in range from 0 to Units.Length-1 or -1 if the IUnitId hasn't been found.</returns>
		public int IndexOf(Guid guid) {
			for (int i = 0; i < Units_.Length; i++) {
				// The search is linear by Guid. On a miss with ReassignMissingUnits, a clone from
				// Unit.Predefined is added, which changes Units_ and fires UnitAdded, and the
				// search is repeated.
				if (Units_[i].Id.Guid == guid) return i;
			}
			if (ReassignMissingUnits) {
				IUnit Unit = Basics.Unit.UnitFromGuid(guid, Basics.Unit.Predefined);
				if (Unit != null) {
					((IUnitSystemManager)this).Add(Unit.Clone() as IUnit); // causes no endless loop
					return IndexOf(guid);
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the position of an IUnit object identified by the .Name of its Id.
		/// </summary>
		/// <param name="unitIdName">The .Name of the IUnitId of the IUnit.</param>
		/// <returns>Returns an int in range from 0 to Units.Length-1 or -1 if the IUnit hasn't been found.</returns>
		public int IndexOf(string unitIdName) {
			for (int k = 0; k < Units_.Length; k++) {
				// String.CompareTo compares using the current culture. A null unitIdName throws
				// here.
				if (unitIdName.CompareTo(Units_[k].Id.Name) == 0) return k;
			}
			if (ReassignMissingUnits) {
				IUnit missingUnit = Basics.Unit.UnitFromIdName(unitIdName, Basics.Unit.Predefined);
				if (missingUnit != null) {
					((IUnitSystemManager)this).Add(missingUnit.Clone() as IUnit); // Might cause any recursive assignment of somehow referenced units.
					return IndexOf(unitIdName);
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the position of an IUnit object.
		/// </summary>
		/// <param name="unit">An IUnit.</param>
		/// <returns>Returns an int in range from 0 to Units.Length-1 or -1 if the IUnit hasn't been found.</returns>
		public int IndexOf(IUnit unit) { return IndexOf(unit.Id.Guid); }
		/// <summary>
		/// Returns the position of an IUnitId object used by this instance.
		/// </summary>
		/// <param name="Id">An IUnitId.</param>
		/// <returns>Returns an int in range from 0 to Units.Length-1 or -1 if the IUnitId hasn't been found.</returns>
		public int IndexOf(IUnitId Id) { return IndexOf(Id.Guid); }

		/// <summary>
		/// The library name of the unit system.
		/// </summary>
		public string Name {
			get { return Name_; }
			set {
				// Every assignment, null or not, also gives the system a new Guid.
				if (value == null) value = "Unit system " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
				Name_ = value; // Might be the name of a library manager.
				Guid_ = Guid.NewGuid();
			}
		}

		/// <summary>
		/// Access to IUnits by their IUnitId.Name, used by IUnitcast.Format.
		/// </summary>
		/// <param name="UnitIdName">IUnitId.Name of the IUnit.</param>
		/// <returns>Returns an IUnit defined by an IUnitId staing with UnitIdName.</returns>
		/// <exception cref="IndexOutOfRangeException">The exception will be thrown if unitIdName hasn't been found.</exception>
		public IUnit this[string UnitIdName] {
			get {
				for (int k = 0; k < Ids.Length; k++) {
					// A unit found by name is marked as Used, which affects
					// SerializeUsedUnitsOnly.
					if (UnitIdName.CompareTo(Units_[k].Id.Name) == 0) {
						Units_[k].Id.Used = true;
						return Units_[k];
					}
				}
				if (ReassignMissingUnits) {
					// IndexOf may add the unit from Unit.Predefined, so the repeated lookup then
					// finds it in the loop.
					if (IndexOf(UnitIdName) >= 0)
						return this[UnitIdName];
				}
				ExceptionRequest("UnitSystem.this[string]: Unity sytem '" + Name_ + "' does not include unit '" + UnitIdName + "'.");
				// null is reached only when ExceptionRequest returns instead of throwing.
				return null;
			}
		}
		/// <summary>
		/// Access to IUnits by its index in this instance.
		/// </summary>
		/// <param name="idx">A number between 0 and Edit_Units.Length-1.</param>
		/// <returns>Returns an IUnit .</returns>
		/// <exception cref="IndexOutOfRangeException">The exception will be thrown if idx is out of range.</exception>
		public IUnit this[int idx] {
			get {
				if (idx < 0 || idx >= Units_.Length) {
					ExceptionRequest("UnitSystem.this[int]: Index = " + idx.ToString() + " out of range, Units.Length = " + Units_.Length.ToString() + ".");
					return null;
				} else
					return Units_[idx];
			}
		}
		/// <summary>
		/// Access to IUnits by their IUnitId.
		/// </summary>
		/// <param name="Id">The IUnitId whichs IUnit you want to access.</param>
		/// <returns>Returns an IUnit related to the given IUnitId.</returns>
		/// <exception cref="IndexOutOfRangeException">The exception will be thrown if the IUnitId hasn't been found.</exception>
		public IUnit this[IUnitId Id] {
			get {
				// A null Id or a missing unit gives null here, not an exception. The lookup may
				// still add a unit from Unit.Predefined.
				if (Id != null && Units_ != null) {
					int idx = IndexOf(Id.Guid);
					if (idx >= 0) {
						Id.Used = true; // Reassigning Unit is used,						
						return Units_[idx];
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Adds a new unit to the instance. Rearranges the privat internal data structures.
		/// </summary>
		/// <param name="Unit">The IUnit to be added.</param>
		void IUnitSystemManager.Add(IUnit Unit) {
			// A new array replaces Units_, so arrays handed out earlier do not change. Duplicates
			// are not checked. UnitAdded fires after the replacement, so handlers see the added
			// unit.
			ArrayList newUnits_list = new ArrayList(Units_);
			newUnits_list.Add(Unit);
			Units_ = newUnits_list.ToArray(typeof(IUnit)) as IUnit[];
			if (UnitAdded != null) UnitAdded(this, Unit);
		}
		/// <summary>
		/// Removes an IUnit from the instance. Rearranges the privat internal data structures.
		/// </summary>
		/// <param name="Unit"></param>
		void IUnitSystemManager.Remove(IUnit Unit) {
			ArrayList newUnits_list = new ArrayList(Units_);
			// ArrayList.Remove removes only the first equal element and does nothing if it is
			// absent. UnitRemoved fires in either case.
			newUnits_list.Remove(Unit);
			Units_ = newUnits_list.ToArray(typeof(IUnit)) as IUnit[];
			if (UnitRemoved != null) UnitRemoved(this, Unit);
		}
		/// <summary>
		/// Will fired by Add, included the unit sender.
		/// </summary>
		public event UnitSystemEventHandler UnitAdded;
		/// <summary>
		/// Will fired by Remove, included the unit sender.
		/// </summary>
		public event UnitSystemEventHandler UnitRemoved;

		#endregion

		/// <summary>
		/// Returns a clone instance of the IUnitSystem - may not be up the same as IUnitSystem.
		/// </summary>
		public virtual object Clone() { return new UnitSystem(this); }

		/// <summary>
		/// Returns a string containing the <see cref="UnitSystem.Name">Name</see>
		/// </summary>
		public override string ToString() { return base.ToString() + "." + Name + " (" + Units_.Length.ToString() + " units) " + Guid.ToString(); }

	}
}
