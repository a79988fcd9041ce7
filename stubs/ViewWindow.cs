// Stand-in for the ViewWindow image-window control library, which no package registry serves: a
// rectangle2 ROI, the view object that makes and shows ROIs, and the WinForms image window, painted with GDI+.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using HalconDotNet;
using ViewWindow.Model;

namespace ViewWindow.Model
{
    /// <summary>A rectangle2 region of interest.</summary>
    [Serializable]
    public class ROI
    {
        internal double Row, Col, Phi, Length1, Length2;

        public HRegion getRegion() => new HRegion(Row, Col, Phi, Length1, Length2);

        /// <summary>Handle points: corners 0-3, centre 4, edge midpoints 5-8, the tip of the direction arrow 9.</summary>
        List<(double Row, double Col)> Handles()
        {
            HRegion region = getRegion();
            var points = region.Corners().ToList();
            points.Add(region.At(0, 0));
            for (int i = 0; i < 4; i++)
                points.Add(((points[i].Row + points[(i + 1) % 4].Row) / 2, (points[i].Col + points[(i + 1) % 4].Col) / 2));
            points.Add(region.At(Length1 + 20, 0));
            return points;
        }

        public HTuple getRowsData() => new HTuple(Handles().Select(p => p.Row).ToArray());

        public HTuple getColsData() => new HTuple(Handles().Select(p => p.Col).ToArray());
    }

    /// <summary>The view behind an image window: makes ROIs and chooses the ones it shows.</summary>
    public class ViewController
    {
        readonly Control window;
        internal List<ROI> Shown = new List<ROI>();

        internal ViewController(Control window)
        {
            this.window = window;
        }

        /// <summary>Adds a rectangle2 ROI: length1 along phi, measured from the column axis, length2 across it.</summary>
        public void genRect2(double row, double col, double phi, double length1, double length2, ref List<ROI> rois)
        {
            rois.Add(new ROI { Row = row, Col = col, Phi = phi, Length1 = length1, Length2 = length2 });
            window.Invalidate();
        }

        public void displayROI(List<ROI> rois)
        {
            Shown = rois;
            window.Invalidate();
        }
    }
}

namespace ViewWindow
{
    /// <summary>The image window: an image scaled to fit, the ROIs its view shows, and regions drawn in colours.</summary>
    public class HWindow_Final : UserControl
    {
        public ViewController viewWindow;
        Bitmap picture;
        readonly List<(HRegion Region, Color Colour)> drawn = new List<(HRegion, Color)>();

        public HWindow_Final()
        {
            viewWindow = new ViewController(this);
            BackColor = Color.FromArgb(40, 40, 40);
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        /// <summary>Shows the image and drops the regions drawn over the last one; the shown ROIs stay.</summary>
        public void HobjectToHimage(HImage image)
        {
            picture = image.Picture;
            drawn.Clear();
            Invalidate();
        }

        public void DispObj(HObject region, string colour)
        {
            drawn.Add(((HRegion)region, ColorTranslator.FromHtml(colour)));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (picture == null) return;
            float scale = Math.Min((float)Width / picture.Width, (float)Height / picture.Height);
            float left = (Width - picture.Width * scale) / 2, top = (Height - picture.Height * scale) / 2;
            e.Graphics.DrawImage(picture, left, top, picture.Width * scale, picture.Height * scale);
            foreach (var (region, colour) in viewWindow.Shown.Select(r => (r.getRegion(), Color.Lime)).Concat(drawn))
            {
                using (var pen = new Pen(colour, 2))
                    e.Graphics.DrawPolygon(pen, region.Corners().Select(p => new PointF(left + (float)p.Col * scale, top + (float)p.Row * scale)).ToArray());
            }
        }
    }
}
