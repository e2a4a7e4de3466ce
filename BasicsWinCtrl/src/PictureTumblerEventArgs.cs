using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// View of a tumbling picture: rotation angle [rad] about an axis, vertical field of view [rad] and aspect ratio.
    /// Handlers change the values to move the picture.
    /// </summary>
    public class PictureTumblerEventArgs : EventArgs
    {
        public PictureTumblerEventArgs(float RotAngle, Microsoft.DirectX.Vector3 RotAxis, float FieldOfViewY, float AspectRatio)
        {
            this.RotAngle = RotAngle;
            this.RotAxis = RotAxis;
            this.FieldOfViewY = FieldOfViewY;
            this.AspectRatio = AspectRatio;
        }

        /// <summary>
        /// Rotation angle [rad].
        /// </summary>
        public float RotAngle { get; set; }
        /// <summary>
        /// Rotation axis.
        /// </summary>
        public Microsoft.DirectX.Vector3 RotAxis;
        public float RotAxisX { get { return RotAxis.X; } set { RotAxis.X = value; } }
        public float RotAxisY { get { return RotAxis.Y; } set { RotAxis.Y = value; } }
        public float RotAxisZ { get { return RotAxis.Z; } set { RotAxis.Z = value; } }
        /// <summary>
        /// Vertical field of view [rad].
        /// </summary>
        public float FieldOfViewY { get; set; }
        /// <summary>
        /// Aspect ratio (width / height) of the view.
        /// </summary>
        public float AspectRatio { get; set; }
    }
}
