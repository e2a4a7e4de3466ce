/*
 * Contracts for physical units. An IUnitId names a quantity and carries its SI cast. An IUnit
 * groups the casts of one id and marks one cast as its standard. Each cast converts values to and
 * from SI. An IUnitSystem collects units that can be looked up by id, name, guid or index. The two
 * manager interfaces add and remove entries and announce each change through events.
 */
using System;

namespace Basics
{

	public interface IUnit : IRecurSerializable, ICloneable, IComparable
	{
		string DedicatedQuantity
        {get; set;}

		IUnitId     Id
        {get;}

		IUnitCast[] Casts
        {get;}
		int IndexOf(IUnitCast uc);
		int IndexOf(string AnyName);
		int IndexOf(string AnyName, bool IgnoreCase);

		string Format
        {get; set;}

		IUnitCast Standard
        {get; set;}
		/// <summary>
		/// UnitWatcher subscribes one handler to both StandardChange and FormatChange, so either
		/// event makes it raise UnitsWatchedStandardChanged.
		/// </summary>
		event EventHandler FormatChange;
		event EventHandler StandardChange;

        IUnitCast this[string AnyName]         { get; }
        IUnitCast this[int idx]                { get; }
        IUnitCast this[string AnyName, bool IgnoreCase] { get; }
        int CastsLength                        { get; }
	}

    public interface IUnitCast : IRecurSerializable, ICloneable, IComparable
    {
        IUnitId Id
        { get; }

        string Name
        { get; }

        string ShortName
        { get; }

        string Format
        {get; set;}
        event EventHandler FormatChange;

		IRangeScalar     Range
		{get;}

        /// <summary>
        /// Converts a value given in SI into this cast; ToSI converts in the other direction.
        /// </summary>
        double FromSI(double SiVal);

        double ToSI(double UnitVal);

		bool SameAs(IUnitCast uc);
    }

    public interface IUnitDerivedCast
    {
        IUnitCast DerivedFrom
        { get; }
    }

    public interface IUnitId : IRecurSerializable, IComparable
    {
		Guid               Guid
        {get;}

		string             Name
        {get;}
 
		string             ShortName
        {get;}
 
		/// <summary>
		/// The SI reference cast of this id, typed as a linear cast.
		/// </summary>
		IUnitLinearCast    SI
        {get;}
 
		bool               Used
        {get; set;}
    }

	public interface IUnitLinearCast: IUnitCast, IRecurSerializable, ICloneable, IComparable
	{
		/// <summary>
		/// Multiplier and Setoff are the two parameters that define this linear cast.
		/// </summary>
		double Multiplier
			{get;}

		double Setoff
			{get;}

		double FromSI_diff(double SiVal);

		double ToSI_diff(double UnitVal);
	}

    public interface IUnitManager
    {
        /// <summary>
        /// UnitEventHandler passes the unit, the cast and an index, AtIdx, to the handlers of
        /// UnitAdded and UnitRemoved.
        /// </summary>
        void Add(IUnitCast uc, int idx);
        void Append(IUnitCast uc);
        void Remove(IUnitCast uc);
        void Remove(int idx);

        event UnitEventHandler UnitAdded;
        event UnitEventHandler UnitRemoved;
    }

    public interface IUnitSystem : IRecurSerializable, ICloneable
    {
		Guid       Guid
			{get;}
        
		string     Name
        {get; set;}

        IUnit[]    Units
        {get;}
        IUnitId[]  Ids
        {get;}
        int IndexOf(IUnitId Id);
		int IndexOf(IUnit unit);
        int IndexOf(string unitIdName);
        int IndexOf(Guid guid);
        /// <summary>
        /// UnitWatcher treats a null result from this indexer as a unit that is not in the system,
        /// and skips it.
        /// </summary>
        IUnit this[IUnitId Id] {get;}
		IUnit this[int idx]    {get;}
        IUnit this[string UnitIdName] {get;}
    }

    public interface IUnitSystemManager
    {
        void Add(IUnit Unit);
        void Remove(IUnit Unit);
    
        /// <summary>
        /// UnitSystemEventHandler returns bool, so each handler hands a result back to whoever
        /// raises these events.
        /// </summary>
        event UnitSystemEventHandler UnitAdded;
        event UnitSystemEventHandler UnitRemoved;
    }

	/// <summary>
	/// Interface to a reference of an unit system.
	/// </summary>
	public interface IUnitSystemRef
	{
		/// <summary>
		/// Unit system reference.
		/// </summary>
		IUnitSystem UnitSystem
		{get; set;}

		event EventHandler UnitSystemChanged;
	}
}
