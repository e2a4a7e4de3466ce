using System;
using Basics;

namespace Numerics
{
    /// <summary>
    /// The class describes a composite differentiable scalar function that is obtained via F( G(x) )
    /// </summary>
    public class DifferentiableScalarFunction_Composite : ObjectBaseChangeableModifiable, IDifferentiableScalarFunction, ICloneable
    {
        /// <summary>
        /// Version number of the layout written by GetObjectData.
        /// </summary>
        protected const int ClassVersion = 0;

        /// <summary>
        /// class version read during deserialization, -1 if none was stored
        /// </summary>
        protected int ClassVersionDeserialized = -1;

        /// <summary>
        /// protected default constructor
        /// </summary>
        protected DifferentiableScalarFunction_Composite()
        {
        }

        /// <summary>
        /// creates an instance and assigns initials values to the function F to be  outer function
        /// and the inner function G
        /// </summary>
        /// <param name="Fouter">outer function F</param>
        /// <param name="Finner">inner function G</param>
        public DifferentiableScalarFunction_Composite( IDifferentiableScalarFunction Fouter,
                                                       IDifferentiableScalarFunction Finner )
        {
            // The functions are stored by reference, so later changes to either one show up in
            // this composite.
            this.FctOuter = Fouter;
            this.FctInner = Finner;
        }

        /// <summary>
        /// creates a deep copy of an instance
        /// </summary>
        /// <param name="From">the instance which the contents are taken from</param>
        public DifferentiableScalarFunction_Composite( DifferentiableScalarFunction_Composite From )
        {
            // The outer and inner functions are copied, so the copy does not share them with From.
            this.FctOuter = From.FctOuter.CloneSmart();
            this.FctInner = From.FctInner.CloneSmart();
            this.Range_ = From.Range_;
        }

        /// <summary>
        /// stores the content of the instance in a data container
        /// </summary>
        /// <param name="info">container which will hold the object data</param>
        /// <param name="context">context for the serialization process</param>
        public virtual void GetObjectData( string prefix,
                                           ISerializationInfo info,
                                           IStreamingContext context )
        {
            // Every key is namespaced under the caller's prefix, so a derived class can nest this
            // data under its own prefix.
            prefix += "_";
            // Slot 1 holds a one-element int array as a version marker, and the outer function
            // moves to key "1a". new int[1] always stores 0 here, not ClassVersion.
            info.AddValue( prefix + 1.ToString(), new int[ 1 ] );
            info.AddValue( prefix + 1.ToString() + "a", this.FctOuter );
            info.AddValue( prefix + 2.ToString(), this.FctInner );
            info.AddValue( prefix + 3.ToString(), this.Range_ );
        }

        /// <summary>
        /// restores the content of the instance from a data container
        /// </summary>
        /// <param name="info">container which holds the object data</param>
        /// <param name="context">context for the deserialization process</param>
        public virtual void SetObjectData( string prefix,
                                           ISerializationInfo info,
                                           IStreamingContext context )
        {
            prefix += "_";
            this.ClassVersionDeserialized = -1;
            // Reads both layouts. If slot 1 holds an int array, the outer function is read from
            // "1a". Otherwise slot 1 itself is taken as the outer function, and
            // ClassVersionDeserialized stays -1.
            object oClassVersion = info.GetValue( prefix + 1.ToString(), typeof( object ) );
            if( oClassVersion is int [] )
            {
                this.ClassVersionDeserialized = ( oClassVersion as int [] )[ 0 ];
                this.FctOuter = info.GetValue( prefix + 1.ToString() + "a", typeof( IDifferentiableScalarFunction ) ) as IDifferentiableScalarFunction;
            }
            else
                this.FctOuter = oClassVersion as IDifferentiableScalarFunction;
            
            this.FctInner = info.GetValue( prefix + 2.ToString(), typeof( IDifferentiableScalarFunction ) ) as IDifferentiableScalarFunction;
            // Writes through the Range setter. A stored null range therefore makes the getter
            // rebuild it on the next read.
            this.Range = info.GetValue( prefix + 3.ToString(), typeof( IRangeScalar ) ) as IRangeScalar;
        }

        /// <summary>
        /// outer function
        /// </summary>
        public IDifferentiableScalarFunction FctOuter
        {
            get
            {
                return FctOuter_;
            }
            private set
            {
                // Skipping same-reference assignment keeps the setter a no-op when the same
                // function is assigned again.
                if( ReferenceEquals( FctOuter_, value ) )
                    return;
                this.FctOuter_ = value;
            }
        }

        /// <summary>
        /// inner function
        /// </summary>
        public IDifferentiableScalarFunction FctInner
        {
            get
            {
                return FctInner_;
            }
            private set
            {
                if( ReferenceEquals( FctInner_, value ) )
                    return;
                this.FctInner_ = value;
            }

        }

        /// <summary>
        /// function value of F( G(x) )
        /// </summary>
        /// <param name="x">parameter value</param>
        /// <returns>function value</returns>
        public virtual double Fct( double x )
        {
            // The inner function is evaluated first, and its value is the argument of the outer
            // function.
            return this.FctOuter.Fct( this.FctInner.Fct( x ) );
        }

        /// <summary>
        /// function value for F( G(x) ) or the j-th order derivative thereof
        /// </summary>
        /// <param name="x">position</param>
        /// <param name="j">order of the derivation, the argument is ignored if j == 0</param>
        /// <returns>function value</returns>
        public virtual double Fct( double x, int j )
        {
            // j indexes the array from Fcts. That array has at most NumDiffMaxImplemented + 1
            // entries and may be shorter if either function returns fewer, so j must stay below
            // its length.
            return Fcts( x, j )[ j ];
        }

        /// <summary>
        /// the functions and its derivativs all orders from zero up to and including jMax
        /// </summary>
        /// <param name="x">position</param>
        /// <param name="jMax">maximum order of derivation</param>
        /// <returns>the functions and its derivativs all orders from zero up to and including jMax</returns>
        public virtual double[] Fcts( double x,
                                      int jMax )
        {
            // Both arrays are requested to the same order jMax. The outer one is evaluated at
            // G(x), which is Finner[0].
            double[] Finner = this.FctInner.Fcts( x, jMax );
            double[] Fouter = this.FctOuter.Fcts( Finner[ 0 ], jMax );
            // The result length is the shortest of the two inputs, capped at 5 entries (orders
            // 0..4), because only those chain-rule formulas are written out below.
            int jMx = Math.Min( NumDiffMaxImplemented + 1, Math.Min( Fouter.Length, Finner.Length ) );
            double[] F = new double[ jMx ];
            F[ 0 ] = Fouter[ 0 ];
            if( jMx <= 1 )
                return F;
            // These are the chain-rule (Faa di Bruno) formulas for orders 1 to 4, in terms of
            // F^(k)(G(x)) and G^(k)(x). Example with F(u) = u², G(x) = x² at x = 1: G' = 2, G'' =
            // 2, F' = 2, F'' = 2. This gives F1 = 2·2 = 4 and F2 = 2·2·2 + 2·2 = 12, which matches
            // the first and second derivatives of x⁴ at 1.
            F[ 1 ] = Fouter[ 1 ] * Finner[ 1 ];
            if( jMx <= 2 )
                return F;
            F[ 2 ] = Fouter[ 2 ] * Finner[ 1 ] * Finner[ 1 ] + Fouter[ 1 ] * Finner[ 2 ];
            if( jMx <= 3 )
                return F;
            F[ 3 ] = Fouter[ 3 ] * Finner[ 1 ] * Finner[ 1 ] * Finner[ 1 ]
                   + 3.0 * Fouter[ 2 ] * Finner[ 1 ] * Finner[ 2 ]
                   + Fouter[ 1 ] * Finner[ 3 ];
            if( jMx <= 4 )
                return F;
            F[ 4 ] = Fouter[ 4 ] * Finner[ 1 ] * Finner[ 1 ] * Finner[ 1 ] * Finner[ 1 ]
                   + 6.0 * Fouter[ 3 ] * Finner[ 1 ] * Finner[ 1 ] * Finner[ 2 ]
                   + Fouter[ 2 ] * ( 4.0 * Finner[ 1 ] * Finner[ 3 ] + 3.0 * Finner[ 2 ] * Finner[ 2 ] )
                   + Fouter[ 1 ] * Finner[ 4 ];
            return F;
        }

        /// <summary>
        /// maximum order of the derivation supported by both functions
        /// </summary>
        public virtual int NumDiffMax
        {
            // Limited by both functions and by the four orders implemented in Fcts.
            get { return Math.Min( NumDiffMaxImplemented, Math.Min( FctOuter.NumDiffMax, FctInner.NumDiffMax ) ); }
        }

        /// <summary>
        /// Highest order that Fcts computes explicitly. Raising it requires adding the next
        /// chain-rule term in Fcts.
        /// </summary>
        const int NumDiffMaxImplemented = 4;

        /// <summary>
        /// range of valid arguments
        /// </summary>
        public virtual IRangeScalar Range
        {
            get
            {
                // The combined range is computed once and cached. Later changes to the inner or
                // outer range are not picked up unless Range is set to null first.
                if( this.Range_.IsNull() )
                {
                    // The valid arguments x are those of the inner function. The outer range lies
                    // in the space of G(x), so it is not compared with ranges of x here.
                    this.Range_ = this.FctInner.Range;
                }
                return this.Range_;
            }
            set
            {
                this.Range_ = value;
            }
        }

        /// <summary>
        /// Returns or assigns the values of all double variables that define the instance
        /// The length of the vector returned is stored in DoubleLength.
        /// Not all data need to be implemented.
        /// </summary>
        public virtual double[] DoubleData
        {
            get
            {
                // The parameter vector is the outer function's data followed by the inner
                // function's data. Both functions must implement IParameterizedObject, or the cast
                // yields null.
                return ( ( FctOuter as IParameterizedObject ).DoubleData )
                        .Append( ( FctInner as IParameterizedObject ).DoubleData );
            }
            set
            {
                if( value == null )
                    this.ExceptionRequest( "DifferentiableScalarFunction_Composite.set_DoubleData: Value cannot be null." );
                else
                {
                    // C# evaluates arguments left to right. The first Section starts at 0, and
                    // only then is Ind set to the outer length, which becomes the start of the
                    // inner block.
                    int Ind = 0;
                    ( FctOuter as IParameterizedObject ).DoubleData
                        = value.Section( Ind, Ind = ( FctOuter as IParameterizedObject ).DoubleLength );
                    ( FctInner as IParameterizedObject ).DoubleData
                        = value.Section( Ind, ( FctInner as IParameterizedObject ).DoubleLength );
                }
            }
        }

        /// <summary>
        /// Returns the number of data that belong to DoubleData vector.
        /// The length of the vector returned is stored in DoubleLength.
        /// </summary>
        public virtual int DoubleLength
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).DoubleLength + ( FctInner as IParameterizedObject ).DoubleLength;
            }
        }

        /// <summary>
        /// fires when the double data report is changed
        /// </summary>
        public virtual event EventHandler DataLengthChanged
        {
            // Subscribing forwards the handler to both parts, so it fires when either part's data
            // length changes.
            add
            {
                ( FctOuter as IParameterizedObject ).DataLengthChanged += value;
                ( FctInner as IParameterizedObject ).DataLengthChanged += value;
            }
            remove
            {
                ( FctOuter as IParameterizedObject ).DataLengthChanged -= value;
                ( FctInner as IParameterizedObject ).DataLengthChanged -= value;
            }
        }

        /// <summary>
        /// Returns or assigns the activity flags of all double variables that define the instance
        /// The length of the vector returned is stored in DoubleLength.
        /// Not all data need to be implemented.
        /// </summary>
        public virtual bool[] DoubleActive
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).DoubleActive
                        .Append( ( FctInner as IParameterizedObject ).DoubleActive );
            }
            set
            {
                if( value == null )
                    this.ExceptionRequest( "DifferentiableScalarFunction_Composite.set_DoubleActive: Value cannot be null." );
                else if( value.Length != DoubleLength )
                    this.ExceptionRequest( "DifferentiableScalarFunction_Composite.set_DoubleActive: Parameter array size mismatch, value.Length = " +
                        value.Length + ", expected length = " + DoubleLength + "." );
                else
                {
                    // The same split as in DoubleData: the outer block comes first, and the inner
                    // block starts at the outer length.
                    int Ind = 0;
                    ( FctOuter as IParameterizedObject ).DoubleActive = value.Section( Ind, Ind = ( FctOuter as IParameterizedObject ).DoubleLength );
                    ( FctInner as IParameterizedObject ).DoubleActive
                        = value.Section( Ind, ( FctInner as IParameterizedObject ).DoubleLength );
                    // Raised only after both parts have accepted their slices.
                    if( DoubleActiveChanged != null )
                        DoubleActiveChanged( this, EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// fires when the double data report is changed
        /// </summary>
        public virtual event EventHandler DoubleActiveChanged;

        /// <summary>
        /// Returns a string array with same length as the variables
        /// that define the class structure. It describes the names of the
        /// variables.
        /// </summary>
        public virtual string[] DoubleName
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).DoubleName
                        .Append( ( FctInner as IParameterizedObject ).DoubleName );
            }
        }

        /// <summary>
        /// Returns a string array with size DoubleLength that describes the 
        /// double variables defined by the class.
        /// </summary>
        public virtual string[] DoubleDataDescription
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).DoubleDataDescription
                        .Append( ( FctInner as IParameterizedObject ).DoubleDataDescription );
            }
        }

        /// <summary>
        /// Returns a string describing the unit of the variables in form of the 
        /// class UnitID from Basics
        /// </summary>
        public virtual IUnitId[] DoubleUnitId
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).DoubleUnitId
                        .Append( ( FctInner as IParameterizedObject ).DoubleUnitId );
            }
        }

        /// <summary>
        /// Returns a range of double variables that are inside a recommandable interval
        /// </summary>
        public virtual IRangeScalar[] DoubleRange
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).DoubleRange
                        .Append( ( FctInner as IParameterizedObject ).DoubleRange );
            }
            set { }
        }

        /// <summary>
        /// Returns the number of data that belong to IntData vector.
        /// </summary>
        public virtual int IntLength
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).IntLength + ( FctInner as IParameterizedObject ).IntLength;
            }
        }

        /// <summary>
        /// Returns a string array with same length as the variables
        /// that define the class structure. It describes the names of the
        /// variables.
        /// </summary>
        public virtual string[] IntName
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).IntName
                        .Append( ( FctInner as IParameterizedObject ).IntName );
            }
        }

        /// <summary>
        /// Returns or assigns the values of all integer variables that define the instance
        /// The length of the vector returned is stored in IntLength.
        /// Not all data need to be implemented.
        /// </summary>
        public virtual int[] IntData
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).IntData
                        .Append( ( FctInner as IParameterizedObject ).IntData );
            }
            set
            {
                if( value == null )
                    this.ExceptionRequest( "DifferentiableScalarFunction_Composite.set_IntData: Value cannot be null." );
                else if( value.Length != IntLength )
                    this.ExceptionRequest( "DifferentiableScalarFunction_Composite.set_IntData: Parameter array size mismatch, value.Length = " +
                        value.Length + ", expected length = " + IntLength + "." );
                else
                {
                    // The integer data is split the same way, with the outer block first.
                    int Ind = 0;
                    ( FctOuter as IParameterizedObject ).IntData = value.Section( Ind, Ind = ( FctOuter as IParameterizedObject ).IntLength );
                    ( FctInner as IParameterizedObject ).IntData
                        = value.Section( Ind, ( FctInner as IParameterizedObject ).IntLength );

                    if( DoubleActiveChanged != null )
                        DoubleActiveChanged( this, EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Returns an integer array of the minimum values of the integer variables
        /// </summary>
        public virtual int[] IntDataMin
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).IntDataMin
                        .Append( ( FctInner as IParameterizedObject ).IntDataMin );
            }
        }

        /// <summary>
        /// Returns an integer array of the maximum values of the integer variables
        /// </summary>
        public virtual int[] IntDataMax
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).IntDataMax
                        .Append( ( FctInner as IParameterizedObject ).IntDataMax );
            }
        }

        /// <summary>
        /// Returns a string array with size IntLength that describes the 
        /// integer variables defined by the class.
        /// </summary>
        public virtual string[] IntDataDescription
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).IntDataDescription
                        .Append( ( FctInner as IParameterizedObject ).IntDataDescription );
            }
        }

        /// <summary>
        /// Initializes the data of the class with defaults (zero and empty arrays)
        /// for the various data types (supported automatically through the properties
        /// DoubleLength, IntLength, StringLength and DateTimeLength).
        /// </summary>
        public virtual void DataInitialize()
        {
            ( FctOuter as IParameterizedObject ).DataInitialize();
            ( FctInner as IParameterizedObject ).DataInitialize();
        }

        /// <summary>
        /// assigns default parameter values to all parameters
        /// </summary>
        public virtual void DataDefault()
        {
            ( FctOuter as IParameterizedObject ).DataDefault();
            ( FctInner as IParameterizedObject ).DataDefault();
        }

        /// <summary>
        /// Returns an array of all embedded parameterized objects
        /// </summary>
        public virtual IParameterizedObject[] DataEmbedded
        {
            get
            {
                return ( FctOuter as IParameterizedObject ).DataEmbedded
                        .Append( ( FctInner as IParameterizedObject ).DataEmbedded );
            }
        }

        /// <summary>
        /// Sets or retrieves reference data not covered by any other get/setter or property.
        /// </summary>
        public virtual string DataRef
        {
            get
            {
                // The two reference strings are joined with a newline. The setter splits on that
                // same newline.
                return ( FctOuter as IParameterizedObject ).DataRef + "\n" + ( FctInner as IParameterizedObject ).DataRef;
            }
            set
            {
                if( value == null )
                    value = string.Empty;
                // An empty string is appended so that str[1] exists even when the value contains
                // no newline. In that case the inner function receives an empty string.
                string[] str = value.Split( new string[] { "\n" }, StringSplitOptions.None ).Append( new string[] { string.Empty } );

                ( FctOuter as IParameterizedObject ).DataRef = str[ 0 ];
                ( FctInner as IParameterizedObject ).DataRef = str[ 1 ];
            }
        }

        #region ICloneable Members

        /// <summary>
        /// creates a deep copy of an instance that has been cast to the base class or interface
        /// </summary>
        /// <returns>deep copy of the instance</returns>
        public virtual object Clone()
        {
            // Delegates to the copy constructor, which copies the outer and inner functions.
            return new DifferentiableScalarFunction_Composite( this );
        }
        #endregion

        void OnDataModified( Object sender, EventArgs e )
        {
            // Copies the DataChanged state from a sender that is IChangeable. Other senders are
            // ignored.
            if( sender is IChangeable )
                DataChanged = ( sender as IChangeable ).DataChanged;
        }

        private IDifferentiableScalarFunction FctOuter_;

        private IDifferentiableScalarFunction FctInner_;

        /// <summary>
        /// Null means the range has not been computed yet. See the Range getter.
        /// </summary>
        IRangeScalar Range_ = null;
    }
}
