/*
 * Pairs a PointND coordinate set with a float measurement and an untyped Tag, forming one data
 * point of a series. Points can be serialized, ordered and cloned, but Tag takes part in none of
 * these, so serializing or cloning a point loses it.
 */
using System;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Datenpunkt einer Datenreihe
    /// </summary>
    public class PointNDWithFloat: IRecurSerializable, IComparable, ICloneable
    {
        private const int ClassVersion = 0;
        public PointND PointND;
        public float Value;
        public object Tag;

        public PointNDWithFloat()
        {

        }

        /// <summary>
        /// Erzeugt einen datenpunkt der datenreihe mit den Values
        /// </summary>
        /// <param name="Value">gibt den Wert an, die an dem jeweiligen Punkten erfasst wurden</param>
        /// <param name="Coordinates">Gibt die Indices im vieldiemensionalen an</param>
        public PointNDWithFloat(float Value, params int[] Coordinates)
        {
            this.PointND = new PointND(Coordinates);
            this.Value = Value;

        }

        public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // With prefix "p", the keys are "p_1" for the version, "p_2" for PointND and "p_3" for
            // Value; SetObjectData must read the same keys with matching types.
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), ClassVersion);
            info.AddValue(prefix + 2.ToString(), PointND);
            info.AddValue(prefix + 3.ToString(), Value);
        }

        public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int ClassVersion = info.GetInt32(prefix + 1.ToString());
            PointND = info.GetValue<PointND>(prefix + 2.ToString());
            Value = info.GetSingle(prefix + 3.ToString());
        }

        public override string ToString()
        {
            return "Value=" + Value.ToString() + ".PointND=" + PointND?.ToString();
        }

        /// <summary>
        /// Orders by Value first and falls back to the coordinates only when the values are equal,
        /// so (1.0,[5]) sorts before (2.0,[0]); any argument that is not a PointNDWithFloat,
        /// including null, yields -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is PointNDWithFloat)) return -1;
            var Target = (PointNDWithFloat)obj;
            int result = Value.CompareTo(Target.Value);
            if (result != 0) return result;
            return PointND.CompareTo(Target.PointND);
        }

        public object Clone()
        {
            // Array.Clone hands the new point a fresh copy of the coordinates, so the two points
            // do not share this array.
            return new PointNDWithFloat(Value, (int[])PointND.Coordinates.Clone());
        }
    }

}
