// Stand-in for the HALCON .NET library (HalconDotNet), which no package registry serves: the
// members that the step calls, doing the same work on System.Drawing bitmaps and plain doubles.
using System;
using System.Drawing;

namespace HalconDotNet
{
    public class HObject
    {
        public virtual bool IsInitialized() => false;
    }

    /// <summary>A picture; not initialized until it holds one.</summary>
    public class HImage : HObject
    {
        internal Bitmap Picture;

        public HImage() { }

        public HImage(string fileName)
        {
            Picture = new Bitmap(fileName);
        }

        /// <summary>A plain black picture of the given size; the pixel type is not used.</summary>
        public HImage(string type, int width, int height)
        {
            Picture = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        }

        public override bool IsInitialized() => Picture != null;
    }

    /// <summary>A rectangle2 region: centre, angle phi from the column axis, half-lengths along and across it.</summary>
    public class HRegion : HObject
    {
        internal readonly double Row, Col, Phi, Length1, Length2;

        public HRegion(double row, double col, double phi, double length1, double length2)
        {
            Row = row; Col = col; Phi = phi; Length1 = length1; Length2 = length2;
        }

        public override bool IsInitialized() => true;

        /// <summary>The point a along length1 and b along length2 from the centre, counter-clockwise on screen.</summary>
        internal (double Row, double Col) At(double a, double b)
        {
            return (Row - a * Math.Sin(Phi) + b * Math.Cos(Phi), Col + a * Math.Cos(Phi) + b * Math.Sin(Phi));
        }

        internal (double Row, double Col)[] Corners()
        {
            return new[] { At(-Length1, -Length2), At(Length1, -Length2), At(Length1, Length2), At(-Length1, Length2) };
        }
    }

    [Serializable]
    public class HTuple
    {
        internal readonly double[] Values;

        public HTuple(params double[] values)
        {
            Values = values;
        }

        public int Length => Values.Length;

        public HTuple this[int index] => new HTuple(Values[index]);

        public static implicit operator HTuple(double value) => new HTuple(value);

        public static implicit operator double(HTuple tuple) => tuple.Values[0];
    }

    public static class HOperatorSet
    {
        /// <summary>
        /// The rigid transform that maps (row1, column1) onto (row2, column2) and turns by angle2 - angle1,
        /// as a row-major 2x3 matrix: translate(row2, column2) * rotate(angle2 - angle1) * translate(-row1, -column1).
        /// </summary>
        public static void VectorAngleToRigid(HTuple row1, HTuple column1, HTuple angle1, HTuple row2, HTuple column2, HTuple angle2, out HTuple homMat2D)
        {
            double r1 = row1, c1 = column1, r2 = row2, c2 = column2, a = angle2 - (double)angle1;
            double cos = Math.Cos(a), sin = Math.Sin(a);
            homMat2D = new HTuple(cos, -sin, r2 - cos * r1 + sin * c1, sin, cos, c2 - sin * r1 - cos * c1);
        }

        /// <summary>Applies homMat2D to a pixel, taking its centre: half a pixel is added before and taken off after.</summary>
        public static void AffineTransPixel(HTuple homMat2D, HTuple row, HTuple column, out HTuple rowTrans, out HTuple colTrans)
        {
            double[] m = homMat2D.Values;
            double r = row + 0.5, c = column + 0.5;
            rowTrans = m[0] * r + m[1] * c + m[2] - 0.5;
            colTrans = m[3] * r + m[4] * c + m[5] - 0.5;
        }
    }
}
