using Basics;

namespace Numerics
{

    /// <summary>
    /// The class describes a composite differentiable scalar function that is obtained via F( G(x) )
    /// </summary>
    public class DifferentiableScalarFunction_Composite_Invertible
        : DifferentiableScalarFunction_Composite, IInvertibleScalarFunction
    {

        /// <summary>
        /// protected default constructor
        /// </summary>
        protected DifferentiableScalarFunction_Composite_Invertible()
        {
        }

        /// <summary>
        /// creates an instance and assigns initials values to the function F to be  outer function
        /// and the inner function G
        /// </summary>
        /// <param name="Fouter">outer function F</param>
        /// <param name="Finner">inner function G</param>
        public DifferentiableScalarFunction_Composite_Invertible( IDifferentiableScalarFunction Fouter,
                                                                  IDifferentiableScalarFunction Finner )
            : base( Fouter, Finner )
        {
        }

        /// <summary>
        /// creates a deep copy of an instance
        /// </summary>
        /// <param name="From">the instance which the contents are taken from</param>
        public DifferentiableScalarFunction_Composite_Invertible( DifferentiableScalarFunction_Composite_Invertible From )
            : base( From )
        {
        }

        /// <summary>
        /// stores the content of the instance in a data container
        /// </summary>
        /// <param name="info">container which will hold the object data</param>
        /// <param name="context">context for the serialization process</param>
        public override void GetObjectData( string prefix,
                                            ISerializationInfo info,
                                            IStreamingContext context )
        {
            // The base data is nested under prefix + "_0", and the stored inverse goes in slot 1
            // of this class's own prefix.
            prefix += "_";
            base.GetObjectData( prefix + 0.ToString(), info, context );
            info.AddValue( prefix + 1.ToString(), this.Inverse_ );
        }

        /// <summary>
        /// restores the content of the instance from a data container
        /// </summary>
        /// <param name="info">container which holds the object data</param>
        /// <param name="context">context for the deserialization process</param>
        public override void SetObjectData( string prefix,
                                            ISerializationInfo info,
                                            IStreamingContext context )
        {
            prefix += "_";
            base.SetObjectData( prefix + 0.ToString(), info, context );
            // An explicitly assigned inverse survives serialization. A null is stored when none
            // was set, and the getter then rebuilds one.
            this.Inverse_ = info.GetValue( prefix + 1.ToString(), typeof( IDifferentiableScalarFunction ) )
                                    as IDifferentiableScalarFunction;

        }

        /// <summary>
        /// IInvertibleFunction.Inverse: inverse function
        /// </summary>
        public IDifferentiableScalarFunction Inverse
        {
            get 
            {
                // An explicitly assigned inverse takes priority over the derived one.
                if( Inverse_ != null )
                    return Inverse_;
                IDifferentiableScalarFunction Fouter = FctOuter;
                IDifferentiableScalarFunction Finner = FctInner;
                // A derived inverse exists only when both parts are invertible. Otherwise the
                // result is null.
                if( !( FctOuter is IInvertibleScalarFunction) || !(FctInner is IInvertibleScalarFunction) )
                    return null;
                // The inverse of F(G(x)) is G⁻¹(F⁻¹(y)), so the inner function's inverse becomes
                // the new outer function. A clone of this instance is attached as its inverse so
                // that the round trip leads back. A new object is built on every call.
                return new DifferentiableScalarFunction_Composite_Invertible( ( Finner as IInvertibleScalarFunction ).Inverse, 
                    ( Fouter as IInvertibleScalarFunction ).Inverse ) { Inverse = this.CloneSmart() };
            }
            set
            {
                Inverse_ = value;
            }
        }

        /// <summary>
        /// creates a deep copy of an instance that has been cast to the base class or interface
        /// </summary>
        /// <returns>deep copy of the instance</returns>
        public override object Clone()
        {
            return new DifferentiableScalarFunction_Composite_Invertible( this );
        }

        private IDifferentiableScalarFunction Inverse_;
    }
}
