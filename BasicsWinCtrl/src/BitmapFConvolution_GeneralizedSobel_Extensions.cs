/*
 * Extension methods on the three nested enums of BitmapFConvolution_GeneralizedSobel. They supply
 * display names, short names, tool tips and icons for the user interface, and for
 * KernelModifications they also supply the size change and index mapping that turn a kernel.
 * Matrix in the filter calls Modify, which asks ModifiedSize for the target shape and then copies
 * each weight to its new cell. The display switches map members to fixed strings or predefined
 * icons, and any value they do not list falls back to the enum's own ToString or to the Empty
 * icon.
 */
using System.Windows.Forms;
using System.Drawing;




using Resources;


namespace BasicsWinCtrl
{
    /// <summary>
    /// Extends the Kernel Integration, Kernel Differentiation and Kernel Modification Enumerations with Display Functions.
    /// </summary>
    public static class BitmapFConvolution_GeneralizedSobel_Extensions
    {
        #region Kernel Integration Enumeration

        /// <summary>
        /// Returns an instance of the "Kernel integration approximation to the convolution integral" as a string.
        /// </summary>
        public static string DisplayName(this BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas IntegrationFormula)
        {
            // Every declared member has a case, so the default branch is reached only by values
            // cast from outside the members; ToString then gives the number.
            switch (IntegrationFormula)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Trapezoidal: return "Trapezoidal (linear)";
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Simpson: return "Simpson (quadratic)";
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Boole: return "Boole (quartic)";
                default: return IntegrationFormula.ToString();
            }
        }
        /// <summary>
        /// Returns an instance of the "Kernel integration approximation to the convolution integral" as a string short.
        /// </summary>
        public static string DisplayShortName(this BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas IntegrationFormula)
        {
            // A compact form of DisplayName for the same three members.
            switch (IntegrationFormula)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Trapezoidal: return "Trapeze";
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Simpson: return "Simpson";
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Boole: return "Boole";
                default: return IntegrationFormula.ToString();
            }
        }
        /// <summary>
        /// Returns an instance of the "Kernel integration approximation to the convolution integral" as a tool tip text.
        /// </summary>
        public static string ToolTipText(this BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas IntegrationFormula)
        {
            // The point counts match the lengths of the weight arrays in the filter: 3 for
            // Trapezoidal and Simpson, 5 for Boole.
            switch (IntegrationFormula)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Trapezoidal: return "Iterated Trapezoidal integration formula (3 points, linear interpolation).";
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Simpson: return "Simpson integration formula (3 points, quadratic interpolation).";
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Boole: return "Boole integration formula (5 points, quartic interpolation).";
                default: return IntegrationFormula.ToString();
            }
        }
        /// <summary>
        /// Returns an instance of the "Kernel integration approximation to the convolution integral" as an icon bitmap.
        /// </summary>
        public static Bitmap ToIconBitmap(this BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas IntegrationFormula, IconSize Size)
        {
            // Each predefined icon is rendered at the requested size; unlisted values get the
            // Empty icon.
            switch (IntegrationFormula)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Trapezoidal: return Icons.PreDef.Integral1.ToBitmap(Size);
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Simpson: return Icons.PreDef.Integral2.ToBitmap(Size);
                case BitmapFConvolution_GeneralizedSobel.KernelIntegrationFormulas.Boole: return Icons.PreDef.Integral4.ToBitmap(Size);
                default: return Icons.PreDef.Empty.ToBitmap(Size);
            }
        }

        #endregion

        #region Kernel Differentiation Enumeration

        /// <summary>
        /// Returns an instance of the "Kernel differentiation approximation to the convolution integral" as a string.
        /// </summary>
        public static string DisplayName(this BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas DifferentiationFormula)
        {
            // Symmetric2 and Right2 each use two nonzero weights in a row of 3, and Symmetric5
            // uses four in a row of 5, as in DifferentiationWeights.
            switch (DifferentiationFormula)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Symmetric2: return "symmetric 2 point difference";
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Right2: return "right 2 point difference";
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Symmetric5: return "symmetric 5 point difference";
                default: return DifferentiationFormula.ToString();
            }
        }
        /// <summary>
        /// Returns an instance of the "Kernel differentiation approximation to the convolution integral" as a short string.
        /// </summary>
        public static string DisplayShortName(this BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas DifferentiationFormula)
        {
            // A compact form of DisplayName for the same three members.
            switch (DifferentiationFormula)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Symmetric2: return "2 pt symm";
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Right2: return "2 pt right";
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Symmetric5: return "5 pt symm";
                default: return DifferentiationFormula.ToString();
            }
        }
        /// <summary>
        /// Returns an instance of the "Kernel differentiation approximation to the convolution integral" as a tool tip text.
        /// </summary>
        public static string ToolTipText(this BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas DifferentiationFormula)
        {
            switch (DifferentiationFormula)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Symmetric2: return "Symmetric 2 point difference formula.";
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Right2: return "Right 2 point difference formula.";
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Symmetric5: return "Symmetric 5 point difference formula.";
                default: return DifferentiationFormula.ToString();
            }
        }
        /// <summary>
        /// Returns an instance of the "Kernel differentiation approximation to the convolution integral" as an icon bitmap.
        /// </summary>
        public static Bitmap ToIconBitmap(this BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas DifferentiationFormula, IconSize Size)
        {
            switch (DifferentiationFormula)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Symmetric2: return Icons.PreDef.Differential2symmetric.ToBitmap(Size);
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Right2: return Icons.PreDef.Differential2right.ToBitmap(Size);
                case BitmapFConvolution_GeneralizedSobel.KernelDifferentiationFormulas.Symmetric5: return Icons.PreDef.Differential5.ToBitmap(Size);
                default: return Icons.PreDef.Empty.ToBitmap(Size);
            }
        }

        #endregion

        #region Kernel Modification Enumeration

        /// <summary>
        /// Returns an instance of the "Kernel Modification" as a string
        /// </summary>
        public static string DisplayName(this BitmapFConvolution_GeneralizedSobel.KernelModifications Modification)
        {
            // Rot225, Rot270 and Rot315 are labelled by the equal left turn, which is 360° minus
            // the member's angle: 135°, 90° and 45°.
            switch (Modification)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot000: return "Rotate none";
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot045: return "Rotate 45° right";
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot090: return "Rotate 90° right";
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot135: return "Rotate 135° right";
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot180: return "Rotate 180°";
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot225: return "Rotate 135° left";
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot270: return "Rotate 90° left";
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot315: return "Rotate 45° left";
                default: return Modification.ToString();
            }
        }
        /// <summary>
        /// Returns an instance of the "Kernel Modification" as a tool tip text
        /// </summary>
        public static string ToolTipText(this BitmapFConvolution_GeneralizedSobel.KernelModifications Modification)
        {
            // The switch lists no member, so every value returns its enum name, such as Rot045.
            switch (Modification)
            {
                default: return Modification.ToString();
            }
        }
        /// <summary>
        /// Returns an instance of the "Kernel Modification" as an icon bitmap
        /// </summary>
        public static Bitmap ToIconBitmap(this BitmapFConvolution_GeneralizedSobel.KernelModifications Modification, IconSize Size)
        {
            // Each turn maps to a predefined angle icon rendered at the requested size; unlisted
            // values get the Empty icon.
            switch (Modification)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot000: return Icons.PreDef.Angle_000.ToBitmap(Size);
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot045: return Icons.PreDef.Angle_045m.ToBitmap(Size);
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot090: return Icons.PreDef.Angle_090p.ToBitmap(Size);
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot135: return Icons.PreDef.Angle_135p.ToBitmap(Size);
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot180: return Icons.PreDef.Angle_180p.ToBitmap(Size);
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot225: return Icons.PreDef.Angle_135m.ToBitmap(Size);
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot270: return Icons.PreDef.Angle_090m.ToBitmap(Size);
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot315: return Icons.PreDef.Angle_045m.ToBitmap(Size);
                default: return Icons.PreDef.Empty.ToBitmap(Size);
            }
        }
        /// <summary>
        /// Returns an instance of the "Kernel Modification" modified size of an original kernel size.
        /// </summary>
        public static System.Drawing.Size ModifiedSize(this BitmapFConvolution_GeneralizedSobel.KernelModifications Modification, System.Drawing.Size OriginalMatrixSize)
        {
            // A diagonal turn needs a square of side Width + Height - 1 to hold the turned kernel,
            // so 3x3 becomes 5x5 and 5x3 becomes 7x7. For Rot090 and Rot270, Modify's loops index
            // the source as if the new width were the old height. Rot000, Rot180 and unlisted
            // values keep the size.
            switch (Modification)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot045:
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot135:
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot225:
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot315:
                    int size = OriginalMatrixSize.Width + OriginalMatrixSize.Height - 1;
                    return new System.Drawing.Size(size, size);

                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot090:
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot270:
                    return OriginalMatrixSize.Flip();

                default: return OriginalMatrixSize;
            }
        }
        /// <summary>
        /// Returns an instance of the "Kernel Modification" modifed matrix of an original kernel of weights.
        /// </summary>
        public static int[,] Modify(this BitmapFConvolution_GeneralizedSobel.KernelModifications Modification, int[,] Matrix)
        {
            // A null kernel gives null. Otherwise a new array is returned even for Rot000, and
            // Matrix is only read, so the caller's kernel is never changed.
            if (Matrix == null) return null;

            System.Drawing.Size sizeOrig = new System.Drawing.Size(Matrix.GetLength(0), Matrix.GetLength(1));
            System.Drawing.Size sizeNew = Modification.ModifiedSize(sizeOrig);
            // Starts all zero: diagonal turns fill only some cells, and an unlisted value leaves
            // the whole result zero.
            int[,] matrixNew = new int[sizeNew.Width, sizeNew.Height];

            switch (Modification)
            {
                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot000:

                    // Plain copy; both sizes are equal.
                    for (int y = 0; y < sizeNew.Height; y++)
                    {
                        for (int x = 0; x < sizeNew.Width; x++) matrixNew[x, y] = Matrix[x, y];
                    }
                    break;

                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot090:

                    // New cell (x, y) takes source (y, newWidth - 1 - x). With a 5x3 source the
                    // result is 3x5, and new (0, 0) reads source (0, 2).
                    for (int y = 0; y < sizeNew.Height; y++)
                    {
                        for (int x = 0; x < sizeNew.Width; x++) matrixNew[x, y] = Matrix[y, sizeNew.Width - 1 - x];
                    }
                    break;

                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot180:

                    // Mirrors both axes at the same size; on 3x3, new (0, 0) reads source (2, 2).
                    for (int y = 0; y < sizeNew.Height; y++)
                    {
                        for (int x = 0; x < sizeNew.Width; x++) matrixNew[x, y] = Matrix[sizeNew.Width - 1 - x, sizeNew.Height - 1 - y];
                    }
                    break;

                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot270:

                    // New (x, y) takes source (newHeight - 1 - y, x), which undoes Rot090. With a
                    // 5x3 source, new (0, 0) reads source (4, 0).
                    for (int y = 0; y < sizeNew.Height; y++)
                    {
                        for (int x = 0; x < sizeNew.Width; x++) matrixNew[x, y] = Matrix[sizeNew.Height - 1 - y, x];
                    }
                    break;

                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot045:

                    // The loop runs over the source. A step in x adds 1 to both target indices,
                    // and a step in y subtracts 1 from the first and adds 1 to the second, so
                    // source rows and columns land on diagonals. On 3x3 into 5x5, source (0, 0)
                    // goes to (2, 0), (2, 0) to (4, 2), (0, 2) to (0, 2), (1, 1) to (2, 2) and (2,
                    // 2) to (2, 4). Only 9 of the 25 cells are filled, all with an even index sum,
                    // and the corners stay 0.
                    for (int y = 0; y < sizeOrig.Height; y++)
                    {
                        for (int x = 0; x < sizeOrig.Width; x++) matrixNew[sizeOrig.Height - 1 - y + x, x + y] = Matrix[x, y];
                    }
                    break;

                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot135:

                    for (int y = 0; y < sizeOrig.Height; y++)
                    {
                        // Takes the Rot045 position (a, b) and writes to (newWidth - 1 - b, a),
                        // the same quarter-turn pattern Rot090 uses, applied after Rot045. On 3x3,
                        // source (0, 0) lands on (4, 2).
                        for (int x = 0; x < sizeOrig.Width; x++) matrixNew[sizeNew.Width - 1 - (x + y), sizeOrig.Height - 1 - y + x] = Matrix[x, y];
                    }
                    break;

                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot225:

                    for (int y = 0; y < sizeOrig.Height; y++)
                    {
                        // Rot045 applied to the source turned by 180°: source (W - 1 - x, H - 1 -
                        // y) goes where Rot045 puts (x, y). On 3x3, source (2, 2) lands on (2, 0).
                        for (int x = 0; x < sizeOrig.Width; x++) matrixNew[sizeOrig.Height - 1 - y + x, x + y] = Matrix[sizeOrig.Width - 1 - x, sizeOrig.Height - 1 - y];
                    }
                    break;

                case BitmapFConvolution_GeneralizedSobel.KernelModifications.Rot315:

                    for (int y = 0; y < sizeOrig.Height; y++)
                    {
                        // Rot135 applied to the source turned by 180°, in the same way; on 3x3,
                        // source (2, 2) lands on (4, 2).
                        for (int x = 0; x < sizeOrig.Width; x++) matrixNew[sizeNew.Width - 1 - (x + y), sizeOrig.Height - 1 - y + x] = Matrix[sizeOrig.Width - 1 - x, sizeOrig.Height - 1 - y];
                    }
                    break;
            }
            return matrixNew;
        }

        #endregion
    }
}
