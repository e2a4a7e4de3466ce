/*
 * Extends the N-dimensional point with a typed payload Value that is carried through
 * serialization, text output and cloning, while coordinate handling stays in the base class.
 */
using System;
using Basics;

namespace BasicsWinCtrl
{
    public class PointND<T> : PointND, IRecurSerializable, ICloneable
    {
        public T Value;
        public PointND()
        {

        }

        public PointND(int Length) : base(Length)
        {

        }

        public PointND(T Value, params int[] Coordinates) : base(Coordinates)
        {
            this.Value = Value;
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // With prefix "p", the base writes its data under keys built from "p_0" and Value goes
            // to "p_1"; SetObjectData must build the same keys to read them back.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), Value);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            Value = info.GetValue<T>(prefix + 1.ToString());
        }

        public override string ToString()
        {
            return "Value=" + Value?.ToString() + ".PointND=" + base.ToString();
        }

        public override object Clone()
        {
            // The clone keeps Value and passes a CloneSmart copy of the Coordinates to the base
            // constructor.
            return new PointND<T>(Value, Coordinates.CloneSmart());
        }

        /// <summary>
        /// Hides the base method and returns a plain PointND with copied coordinates, dropping
        /// Value.
        /// </summary>
        new public PointND ToPointND()
        {
            return new PointND(Coordinates.CloneSmart());
        }
    }
}
