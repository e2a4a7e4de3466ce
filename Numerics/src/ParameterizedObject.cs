using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;



namespace Numerics
{
using Basics;

// *******************************************************************************
// *************** Data in Arrays for IParameterizedObject Interface *************
// *******************************************************************************

public static class ParameterizedObject
    {
    /// <summary>
    /// Writes keys prefix_0 to prefix_5. SetObjectData reads the same keys in the same order, so a
    /// key or its meaning cannot change here alone without breaking stored data.
    /// </summary>
    public static void GetObjectData( IParameterizedObject pobj , string prefix , Basics.ISerializationInfo info , Basics.IStreamingContext context )
        {
        // The underscore is always appended, so an empty prefix gives keys "_0" to "_5".
        prefix += "_";
        bool ObjectBaseType = ( pobj as Basics.ObjectBase ) != null;
        info.AddValue( prefix + 0.ToString() , ObjectBaseType );
        // Origin is written only when the flag written just before is true, and the reader checks
        // that flag before it reads key 1.
        if ( ObjectBaseType ) info.AddValue( prefix + 1.ToString() , ( ( Basics.IOrigin ) pobj ).Origin );
        info.AddValue( prefix + 2.ToString() , pobj.DataRef );
        info.AddValue( prefix + 3.ToString() , pobj.IntData );
        info.AddValue( prefix + 4.ToString() , pobj.DoubleData );
        info.AddValue( prefix + 5.ToString() , pobj.DoubleActive );
        }

    public static void SetObjectData( IParameterizedObject pobj , string prefix , Basics.ISerializationInfo info , Basics.IStreamingContext context )
        {
        prefix += "_";
        bool ObjectBaseType = info.GetBoolean( prefix + 0.ToString() );
        if ( ObjectBaseType )
            {
            string s = info.GetString( prefix + 1.ToString() );
            // The stored string is read whenever the flag is set, to follow the stored layout, but
            // it is kept only if the target really is an ObjectBase.
            if ( ( pobj as Basics.ObjectBase ) != null ) ( pobj as Basics.ObjectBase ).Origin = s;
            }
        pobj.DataRef = info.GetString( prefix + 2.ToString() );
        // With 'as', a stored value of another array type becomes null instead of throwing.
        pobj.IntData = info.GetValue( prefix + 3.ToString() , typeof( int[] ) ) as int[];
        pobj.DoubleData = info.GetValue( prefix + 4.ToString() , typeof( double[] ) ) as double[];
        pobj.DoubleActive = info.GetValue( prefix + 5.ToString() , typeof( bool[] ) ) as bool[];
        }

    /// <summary>   Shared Function for storing data of a ParameterizedObject in a MemoryStream.    </summary>
    public static Byte[] SerializeToMem( IParameterizedObject Obj )
        {
        System.IO.MemoryStream mem = new MemoryStream();
        Basics.ISerializationInfo info = new Basics.SerializationInfoSerializable( mem , new Basics.StreamingContext( Basics.StreamingContextState.File ) );
        // An empty prefix is used here, so only data written by SerializeToMem, or with the same
        // empty prefix, can be read back by DeserializeFromMem.
        GetObjectData( Obj , string.Empty , info , ( info as Basics.SerializationInfoSerializable ).Context );
        mem.Flush();
        // ToArray returns the whole stream content, whatever the current position.
        return mem.ToArray();
        }

    /// <summary> Shared Function for loading data of a ParameterizedObject from a MemoryStream</summary>
    public static void DeserializeFromMem( IParameterizedObject Obj , Byte[] ByteArray )
        {
        MemoryStream mem = new MemoryStream( ByteArray );
        mem.Position = 0;
        Basics.ISerializationInfo info = new Basics.SerializationInfoSerializable( mem , new Basics.StreamingContext( Basics.StreamingContextState.File ) );
        SetObjectData( Obj , string.Empty , info , ( info as Basics.SerializationInfoSerializable ).Context );
        }

    /// <summary>   Shared Function which returns true if the type has a parameterless standard constructor.    </summary>
    public static bool CtorStandardAvailable( Type ObjectType )
        {
        if ( ObjectType == null ) return false;
        // Non-public constructors count too, so a private parameterless constructor makes this
        // true. The empty Type array selects the constructor without parameters.
        ConstructorInfo cInfo = ObjectType.GetConstructor( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ,
                                                           null , new Type[] { } , null );
        return cInfo != null;
        }

    /// <summary> Shared Function which returns instances of IParameterizedObject default objects </summary>
    public static IParameterizedObject Instantiate( Type ObjectType )
        {
        // Failures give a null result and go to this collector as requests. The collector is
        // disposed before returning, so the caller gets only the object or null.
        Basics.ExceptionCollector ec = new Basics.ExceptionCollector();
        IParameterizedObject pobj = Instantiate( ObjectType , ec );
        ec.Dispose();
        return pobj;
        }

    /// <summary> Shared Function which returns instances of IParameterizedObject default objects </summary>
    private static IParameterizedObject Instantiate( Type ObjectType , Basics.ExceptionCollector ec )
        {
        // A null type returns null without an exception request, unlike the checks below.
        if ( ObjectType == ( Type ) null ) return null;
        if ( !typeof( IParameterizedObject ).IsAssignableFrom( ObjectType ) )
            {
            ec.ExceptionRequest( "ParameterizedObject.Instantiate: Object type '" + ObjectType.Name + "' is not assignable to 'IParameterizedObject'." );
            return null;
            }
        // The binding flags match CtorStandardAvailable, so both agree on which types can be
        // built.
        ConstructorInfo ctorStandard = ObjectType.GetConstructor( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ,
                                                                      ( Binder ) null , new Type[] { } , ( ParameterModifier[] ) null );
        if ( ctorStandard == null )
            {
            ec.ExceptionRequest( "ParameterizedObject.Instantiate: Object type '" + ObjectType.Name + "' does not provide a parameterless standard constructor." );
            return null;
            }
        try
            {
            // Constructor exceptions reach the catch below wrapped in a TargetInvocationException,
            // so the collector gets that wrapper rather than the inner exception.
            IParameterizedObject pobj = ctorStandard.Invoke( new object[] { } ) as IParameterizedObject;
            // Every new instance is set to its defaults, so the result does not depend on what the
            // constructor left in the data arrays.
            pobj.DataDefault();
            return pobj;
            }
        catch ( Exception ex )
            {
            ec.ExceptionRequest( ex );
            return null;
            }
        }

    /// <summary>
    /// Shared function for the conversion of double data in the full array double data.
    /// <para/>Array findices of inactive array elements remain unchanged in the in the full data array.
    /// </summary>
    /// <param name="DoubleDataFull">Array of all double parameters of an object.</param>
    /// <param name="DoubleActive">Array of infomration about whether the i-th double paramter is varied ( 'true' ) or remains unchanged ('false') during the optimization procedure in 'DoubleDataActive'.</param>
    /// <returns>'DoubleDataActive' as array of all double parameters varied during in the optimiatiom procedure.</returns>
    public static double[] DblDataActiveFromDblData( double[] DoubleDataFull , bool[] DoubleActive )
        {
        // Both arrays must match in length element by element. A null argument throws a
        // NullReferenceException here.
        if ( DoubleDataFull.Length != DoubleActive.Length )
            throw new Exception( "ParameterizedObject.DblDataActiveFromDblData: Array size mismatch, DoubleDataFull.Length = " + DoubleDataFull.Length.ToString() + 
                                 ", DoubleActive.Length = " + DoubleActive.Length.ToString() + "." );
        // Keeps active values in their original order. For example, full {1, 2, 3} with flags
        // {true, false, true} gives {1, 3}.
        ArrayList DoubleDataActive = new ArrayList();
        for ( int ix = 0; ix < DoubleDataFull.Length; ix++ )
            if ( DoubleActive[ ix ] ) DoubleDataActive.Add( DoubleDataFull[ ix ] );
        return DoubleDataActive.ToArray( typeof( double ) ) as double[];
        }

    /// <summary>
    /// Shared function for the conversion of double parameters in the full array of double parameters.
    /// <para/>Values of 'DoubleDataActive' will be filled in to 'DoubleDataFull' at positions for which 'DoubleActive[ix] == true'.
    /// <para/>A new array of 'DoubleDataFull' is created from a copy of 'DoubleDataFullRef' and returned.
    /// </summary>
    /// <param name="DoubleDataActive">Array of parameters which were varied during in the optimiatiom procedure.</param>
    /// <param name="DoubleActive">Array of infomration about whether the i-th double paramter was varied ( 'true' ) or remains unchanged ('false') during the optimization procedure in 'DoubleDataActive'.</param>
    /// <param name="DoubleDataFullRef">Array of double parameters that have not been varied ( 'DoubleActive[ ix ] == false' ) during the optimization procedure.</param>
    /// <returns>Array of all double parameters of an object ('DoubleDataFull'), containing the result in 'DoubleDataActive' at positions with 'DoubleActive[ ix ] == true'.</returns>
    public static double[] DblDataActiveToDblData( double[] DoubleDataActive , bool[ ]DoubleActive , double[] DoubleDataFullRef )
        {
        // A null active array returns null before any length check, so the other two arguments may
        // then be null as well.
        if ( DoubleDataActive == null ) return null;
        if ( DoubleDataFullRef.Length != DoubleActive.Length )
            throw new Exception( "ParameterizedObject.DblDataActiveToDblData: Array size mismatch, DoubleDataFull.Length = " + DoubleDataFullRef.Length.ToString() +
                                 ", DoubleActive.Length = " + DoubleActive.Length.ToString() + "." );
        // Only the first n values are used, where n is the number of true flags. If fewer than n
        // values are passed, an IndexOutOfRangeException is thrown in the loop.
        if ( DoubleDataActive.Length > DoubleActive.Length )
            throw new Exception( "ParameterizedObject.DblDataActiveToDblData: Array size mismatch, DoubleDataActive.Length = " + DoubleDataActive.Length.ToString() +
                                 ", DoubleActive.Length = " + DoubleActive.Length.ToString() + "." );
        // The clone leaves the reference array unchanged. For example, active {7, 9}, flags {true,
        // false, true} and reference {1, 2, 3} give {7, 2, 9}.
        double[] DoubleDataFull = DoubleDataFullRef.Clone() as double[];
        int index = 0;
        for ( int ix = 0; ix < DoubleActive.Length; ix++ )
            if ( DoubleActive[ ix ] ) DoubleDataFull[ ix ] = DoubleDataActive[ index++ ];
        return DoubleDataFull;
        }

    /// <summary> Concatenation of 'DataEmbedded' from all arguments </summary>
    public static IParameterizedObject[] Combine_DataEmbedded( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        // ArrayList.AddRange throws on a null DataEmbedded, so every argument must return an
        // array, even an empty one.
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].DataEmbedded );
        return list.ToArray( typeof( IParameterizedObject ) ) as IParameterizedObject[];
        }

    /// <summary> Sum of 'DoubleLength' from all arguments </summary>
    public static int Combine_DoubleLength( params IParameterizedObject[] Obj )
        {
        int length = 0;
        for ( int ix = 0; ix < Obj.Length; ix++ ) length += Obj[ ix ].DoubleLength;
        return length;
        }

    /// <summary> Copies source forward to scalar parameter references in arguments </summary>
    public static void Combine_DoubleData_set( double[] Data , params IParameterizedObject[] Obj )
        {
        Combine_DoubleData_set( Data , 0 , Obj );
        }

    /// <summary> Copies source forward to scalar parameter references in arguments </summary>
    public static void Combine_DoubleData_set( double[] Data , int index , params IParameterizedObject[] Obj )
        {
        int length = 0;
        // Each object gets the next DoubleLength values, in argument order. For example, lengths 2
        // and 3 from index 1 take Data[1..2] and Data[3..5], so Data needs at least 6 elements.
        for ( int ix = 0; ix < Obj.Length; ix++ )
            {
            length = Obj[ ix ].DoubleLength;
            // The check runs for each object in turn, so objects before the failing one have
            // already been assigned when the exception is thrown.
            if ( index + length > Data.Length ) throw new Exception( ".Combine_DoubleData_set: Data array length = " + Data.Length.ToString() + 
                                                                                           " is below minimum length = " + ( index + Combine_DoubleLength( Obj ) ).ToString() + "." );
            Obj[ ix ].DoubleData = Data.Segment( index , length );
            index += length;
            }
        }

    /// <summary> Arrangement of scalar parameter references in argument in new list </summary>
    public static double[] Combine_DoubleData_get( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        // Concatenates in argument order. This is the same layout that Combine_DoubleData_set
        // reads from index 0, so a get followed by a set keeps each object's values in place.
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].DoubleData );
        return list.ToArray( typeof( double ) ) as double[];
        }

    /// <summary> Arrangement of scalar parameter references in array </summary>
    public static IRangeScalar[] Combine_DoubleRange( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].DoubleRange );
        return list.ToArray( typeof( IRangeScalar ) ) as IRangeScalar[];
        }

    /// <summary> Arrangement of scalar parameter references in array </summary>
    public static string[] Combine_DoubleName( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].DoubleName );
        return list.ToArray( typeof( string ) ) as string[];
        }

    /// <summary> Arrangement of descriprion of scalar parameter references in array </summary>
    public static string[] Combine_DoubleDataDescription( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].DoubleDataDescription );
        return list.ToArray( typeof( string ) ) as string[];
        }

    /// <summary> Arrangement of Unit of scalar parameter references in array </summary>
    public static IUnitId[] Combine_DoubleUnitId( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        // The result lines up with Combine_DoubleData_get only when each object's DoubleUnitId has
        // exactly DoubleLength entries.
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].DoubleUnitId );
        return list.ToArray( typeof( IUnitId ) ) as IUnitId[];
        }

    /// <summary> Copies source forward to bool parameter references in arguments </summary>
    public static void Combine_DoubleActive_set( bool[] Data , params IParameterizedObject[] Obj )
        {
        Combine_DoubleActive_set( Data , 0 , Obj );
        }

    /// <summary> Copies source forward to bool parameter references in arguments </summary>
    public static void Combine_DoubleActive_set( bool[] Data , int index , params IParameterizedObject[] Obj )
        {
        int length = 0;
        for ( int ix = 0; ix < Obj.Length; ix++ )
            {
            // The slice length comes from DoubleLength, not from a separate flag count, so the
            // flags stay aligned with the double data of each object.
            length = Obj[ ix ].DoubleLength;
            if ( index + length > Data.Length ) throw new Exception( ".Combine_DoubleActive_set: Data array length = " + Data.Length.ToString() + 
                                                                                         " is below minimum length = " + ( index + Combine_DoubleLength( Obj ) ).ToString() + "." );
            // As with the double data, objects before a failing length check keep their new flags.
            Obj[ ix ].DoubleActive = Data.Segment( index , length );
            index += length;
            }
        }

    /// <summary> Arrangement of bool parameter references in argument in new list </summary>
    public static bool[] Combine_DoubleActive_get( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].DoubleActive );
        return list.ToArray( typeof( bool ) ) as bool[];
        }

    /// <summary> Sum of 'IntLength' from all arguments </summary>
    public static int Combine_IntLength( params IParameterizedObject[] Obj )
        {
        int length = 0;
        for ( int ix = 0; ix < Obj.Length; ix++ ) length += Obj[ ix ].IntLength;
        return length;
        }

    /// <summary> Copies source forward to int parameter references in arguments </summary>
    public static void Combine_IntData_set( int[] Data , params IParameterizedObject[] Obj )
        {
        Combine_IntData_set( Data , 0, Obj );
        }

    /// <summary> Copies source forward to int parameter references in arguments </summary>
    public static void Combine_IntData_set( int[] Data , int index , params IParameterizedObject[] Obj )
        {
        int length = 0;
        for ( int ix = 0; ix < Obj.Length; ix++ )
            {
            // Int data uses IntLength and its own index, so it is laid out apart from the double
            // data. For example, int lengths 1 and 2 from index 0 need at least 3 elements.
            length = Obj[ ix ].IntLength;
            if ( index + length > Data.Length ) throw new Exception( ".Combine_IntData_set: Data array length = " + Data.Length.ToString() + 
                                                                                         " is below minimum length = " + ( index + Combine_IntLength( Obj ) ).ToString() + "." );
            Obj[ ix ].IntData = Data.Segment( index , length );
            index += length;
            }
        }

    /// <summary> Arrangement of int parameter references in argument in new list </summary>
    public static int[] Combine_IntData_get( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].IntData );
        // ToArray with typeof(int) throws InvalidCastException if any object returns elements that
        // are not int.
        return list.ToArray( typeof( int ) ) as int[];
        }

    /// <summary> Arrangement of int parameter name references in argument in new list </summary>
    public static string[] Combine_IntName( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].IntName );
        return list.ToArray( typeof( string ) ) as string[];
        }

    /// <summary> Arrangement of minima of int parameter references in array </summary>
    public static int[] Combine_IntDataMin( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].IntDataMin );
        return list.ToArray( typeof( int ) ) as int[];
        }

    /// <summary> Arrangement of maxima of int parameter references in array </summary>
    public static int[] Combine_IntDataMax( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].IntDataMax );
        return list.ToArray( typeof( int ) ) as int[];
        }

    /// <summary> Arrangement of description of int parameter references in array </summary>
    public static string[] Combine_IntDataDescription( params IParameterizedObject[] Obj )
        {
        ArrayList list = new ArrayList();
        for ( int ix = 0; ix < Obj.Length; ix++ ) list.AddRange( Obj[ ix ].IntDataDescription );
        return list.ToArray( typeof( string ) ) as string[];
        }

    /// <summary> Call of 'DataInitialize()' function in all arguments </summary>
    public static void Combine_DataInitialize( params IParameterizedObject[] Obj )
        {
        for ( int ix = 0; ix < Obj.Length; ix++ ) Obj[ ix ].DataInitialize();
        }

    /// <summary> Call of 'DataDefault()' function in all arguments </summary>
    public static void Combine_DataDefault( params IParameterizedObject[] Obj )
        {
        // Called in argument order, one object at a time. An exception from one object leaves the
        // later objects unchanged.
        for ( int ix = 0; ix < Obj.Length; ix++ ) Obj[ ix ].DataDefault();
        }
    }
}
