/*
 * Exercises two chart controls, CIE1976chartCtl and CIEchartCtrl, by hosting each in a form and
 * checking marker drawing, drag and programmatic zoom, wavelength lookup and marker indexing.
 * Helpers read the charts' layout fields by name to map data coordinates to pixels. Bitmaps taken
 * before and after a change are compared in a small square around the expected pixel. Each test
 * does its work inside h.Ui and closes its chart's form at the end.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CIE1976chartLib;
using CIEchartLib;
using Xunit;

namespace SolteRia.Tests
{
    /// <summary>
    /// Tests in the "App" collection are not run in parallel by xUnit, and they share the Harness
    /// instance passed to the constructor.
    /// </summary>
    [Collection("App")]
    public class ChartTests
    {
        private readonly Harness h;
        public ChartTests(Harness harness) { h = harness; }

        /// <summary>
        /// Docks the chart to fill a 420 by 420 client area and pumps pending messages so it has
        /// laid out and painted before the caller inspects it. The same typed instance is returned.
        /// </summary>
        private T Show<T>(T chart) where T : Control
        {
            h.Ui(() =>
            {
                var form = new Form { ClientSize = new Size(420, 420) };
                chart.Dock = DockStyle.Fill;
                form.Controls.Add(chart);
                form.Show();
                Application.DoEvents();
            });
            return chart;
        }

        /// <summary>
        /// Reads a chart member by name and unboxes it; the cast throws if the member is not a
        /// float.
        /// </summary>
        private static float F(object chart, string name) => (float)Harness.Get(chart, name);

        /// <summary>
        /// Maps data coordinates to client pixels using the chart's plot origin, plot size and
        /// current axis range, flipping the vertical axis since pixel y grows downward. For
        /// example, with Graph_Xpos 40, Graph_Width 350 and a range of 0 to 0.7, u = 0.2 lands at
        /// 40 + 0.2 × 350 / 0.7 = 140. The ini, end, vini and vend arguments name the range fields,
        /// which differ between the two chart types.
        /// </summary>
        private static Point ToPixel(object chart, float u, float v, string ini, string end, string vini, string vend) =>
            new Point(
                (int)Math.Round(F(chart, "Graph_Xpos") + (u - F(chart, ini)) * F(chart, "Graph_Width") / (F(chart, end) - F(chart, ini))),
                (int)Math.Round(F(chart, "Graph_Ypos") + F(chart, "Graph_Height") - (v - F(chart, vini)) * F(chart, "Graph_Height") / (F(chart, vend) - F(chart, vini))));

        /// <summary>
        /// Counts differing pixels in the 7 by 7 square centred on at. The point must lie at least
        /// 3 pixels inside both bitmaps, or GetPixel throws.
        /// </summary>
        private static int Difference(Bitmap a, Bitmap b, Point at)
        {
            int changed = 0;
            for (int x = at.X - 3; x <= at.X + 3; x++)
                for (int y = at.Y - 3; y <= at.Y + 3; y++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        changed++;
            return changed;
        }

        [Fact]
        public void Cie1976MarkerLandsAtItsCoordinates()
        {
            var chart = Show(new CIE1976chartCtl());
            h.Ui(() =>
            {
                // The snapshot taken before any marker is the baseline that Difference compares
                // against.
                Bitmap empty = chart.GetBitmap();
                Assert.NotEqual(empty.GetPixel(empty.Width / 2, empty.Height / 2), empty.GetPixel(2, 2)); // the diagram is drawn
                chart.AddMarker(0.2f, 0.45f, true, Color.Black);
                // Pumps messages so the marker is painted before the second snapshot is taken.
                Application.DoEvents();
                Point at = ToPixel(chart, 0.2f, 0.45f, "GraphData_Upini", "GraphData_Upend", "GraphData_Vpini", "GraphData_Vpend");
                Assert.True(Difference(empty, chart.GetBitmap(), at) > 0);
                chart.FindForm().Close();
            });
        }

        [Fact]
        public void Cie1931MarkerLandsAtItsCoordinates()
        {
            var chart = Show(new CIEchartCtrl());
            h.Ui(() =>
            {
                Bitmap empty = chart.GetBitmap();
                chart.AddMarker(0.3f, 0.4f, true, Color.Black);
                Application.DoEvents();
                Point at = ToPixel(chart, 0.3f, 0.4f, "GraphData_Xini", "GraphData_Xend", "GraphData_Yini", "GraphData_Yend");
                Assert.True(Difference(empty, chart.GetBitmap(), at) > 0);
                chart.FindForm().Close();
            });
        }

        [Fact]
        public void Cie1976DragZoomsToTheDraggedRange()
        {
            var chart = Show(new CIE1976chartCtl());
            h.Ui(() =>
            {
                Point p1 = ToPixel(chart, 0.1f, 0.5f, "GraphData_Upini", "GraphData_Upend", "GraphData_Vpini", "GraphData_Vpend");
                // Converts 0.2 vertical data units to pixels, assuming the unzoomed vertical range
                // spans 0.7 over Graph_Height. The same pixel count is used horizontally, so the
                // drag box is square on screen.
                int side = (int)Math.Round(0.2f * F(chart, "Graph_Height") / 0.7f);
                Point p2 = new Point(p1.X + side, p1.Y + side);
                // Layout is read before the drag so the expected ranges come from the unzoomed
                // geometry.
                float u1 = F(chart, "Graph_Xpos"), w = F(chart, "Graph_Width"), y0 = F(chart, "Graph_Ypos"), hgt = F(chart, "Graph_Height");

                // The handlers are called by name in press, move, release order, the order a real
                // drag raises them.
                Harness.Call(chart, "CIEchartCtrl_MouseDown", chart, new MouseEventArgs(MouseButtons.Left, 1, p1.X, p1.Y, 0));
                Harness.Call(chart, "CIEchartCtrl_MouseMove", chart, new MouseEventArgs(MouseButtons.Left, 0, p2.X, p2.Y, 0));
                Harness.Call(chart, "CIEchartCtrl_MouseUp", chart, new MouseEventArgs(MouseButtons.Left, 1, p2.X, p2.Y, 0));

                // The expected values assume both unzoomed axes start at 0 and span 0.7. The
                // vertical start comes from p2, the lower corner on screen, because larger y means
                // smaller v. With p1 at v 0.5, Vpini comes out near 0.5 − 0.2 = 0.3, within pixel
                // rounding.
                Assert.Equal(0.7f * (p1.X - u1) / w, F(chart, "GraphData_Upini"), 3);
                Assert.Equal(0.7f * (p2.X - u1) / w, F(chart, "GraphData_Upend"), 3);
                Assert.Equal(0.7f * (y0 + hgt - p2.Y) / hgt, F(chart, "GraphData_Vpini"), 3);
                Assert.Equal(0.7f * (y0 + hgt - p1.Y) / hgt, F(chart, "GraphData_Vpend"), 3);
                Assert.True(chart.IsZoomed());
                chart.FindForm().Close();
            });
        }

        [Fact]
        public void ZoomRectangleDrawnEitherWayZoomsToTheSameRange()
        {
            var uv = Show(new CIE1976chartCtl());
            var xy = Show(new CIEchartCtrl());
            h.Ui(() =>
            {
                // First zooms with the rectangle given from its bottom-right corner with negative
                // width and height, and records the resulting range. It then zooms with the normal
                // rectangle and requires the same range to 4 decimals. Both calls must return
                // true.
                void SameRange(Func<RectangleF, bool> zoom, object chart, RectangleF drawn, params string[] names)
                {
                    Assert.True(zoom(new RectangleF(drawn.Right, drawn.Bottom, -drawn.Width, -drawn.Height)));
                    float[] range = names.Select(n => F(chart, n)).ToArray();
                    Assert.True(zoom(drawn));
                    for (int i = 0; i < names.Length; i++)
                        Assert.Equal(F(chart, names[i]), range[i], 4);
                }
                SameRange(uv.SetZoom, uv, new RectangleF(0.1f, 0.4f, 0.1f, 0.1f), "GraphData_Upini", "GraphData_Upend", "GraphData_Vpini", "GraphData_Vpend");
                SameRange(xy.SetZoom, xy, new RectangleF(0.2f, 0.3f, 0.1f, 0.1f), "GraphData_Xini", "GraphData_Xend", "GraphData_Yini", "GraphData_Yend");
                uv.FindForm().Close();
                xy.FindForm().Close();
            });
        }

        [Fact]
        public void Cie1976WavelengthOfLocusPoints()
        {
            var chart = Show(new CIE1976chartCtl());
            h.Ui(() =>
            {
                // Reads the static locus arrays so markers sit exactly on locus points. Each
                // tested wavelength must appear exactly in wlDiag, because otherwise IndexOf
                // returns -1 and the indexing throws.
                var up = (float[])typeof(CIE1976chartCtl).GetField("upDiag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                var vp = (float[])typeof(CIE1976chartCtl).GetField("vpDiag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                var wl = (float[])typeof(CIE1976chartCtl).GetField("wlDiag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                foreach (float nm in new float[] { 480, 520, 550, 630 })
                {
                    int i = Array.IndexOf(wl, nm);
                    // Clearing first keeps the new marker at index 0.
                    chart.ClearMarkers();
                    chart.AddMarker(up[i], vp[i], true);
                    // A precision of 0 compares both values rounded to whole nanometres.
                    Assert.Equal(nm, chart.GetMarkerWavelength(0), 0);
                }
                chart.FindForm().Close();
            });
        }

        [Fact]
        public void InsertedMarkerTakesItsIndex()
        {
            var uv = Show(new CIE1976chartCtl());
            var xy = Show(new CIEchartCtrl());
            h.Ui(() =>
            {
                uv.AddMarker(0.20f, 0.45f, "a", true); uv.AddMarker(0.21f, 0.46f, "b", true); uv.AddMarker(0.22f, 0.47f, "c", true);
                // Inserting at index 1 shifts b and c up by one.
                uv.AddMarker(0.23f, 0.48f, "new", true, 1);
                Assert.Equal(new[] { "a", "new", "b", "c" }, new[] { uv.GetMarker(0).Name, uv.GetMarker(1).Name, uv.GetMarker(2).Name, uv.GetMarker(3).Name });
                // Changing a marker's coordinates must keep its name.
                uv.EditMarker(1, 0.24f, 0.49f);
                Assert.Equal("new", uv.GetMarker(1).Name);

                xy.AddMarker(0.30f, 0.40f, "a", true); xy.AddMarker(0.31f, 0.41f, "b", true); xy.AddMarker(0.32f, 0.42f, "c", true);
                xy.AddMarker(0.33f, 0.43f, "new", true, 1);
                Assert.Equal(new[] { "a", "new", "b", "c" }, new[] { xy.GetMarker(0).Name, xy.GetMarker(1).Name, xy.GetMarker(2).Name, xy.GetMarker(3).Name });

                // After a delete, each label stays its marker's own: hovering shows its coordinates, deleting removes it
                void AddAfterDelete(Control chart, Action<int> delete, Action add)
                {
                    // After delete(0) and add, the markers are new, b, c, last, so index 3 is the
                    // one just added.
                    delete(0);
                    add();
                    // The label array is captured before delete(3) so the exact controls can be
                    // checked afterwards.
                    var labels = (Label[])Harness.Get(chart, "Markers");
                    Harness.Call(chart, "Marker_MouseEnter", labels[0], EventArgs.Empty);
                    Assert.Contains("[new]", ((Label)Harness.Get(chart, "lblCoords")).Text);
                    delete(3);
                    Assert.Contains(labels[0], chart.Controls.Cast<Control>());
                    Assert.DoesNotContain(labels[3], chart.Controls.Cast<Control>());
                }
                AddAfterDelete(uv, uv.DeleteMarker, () => uv.AddMarker(0.25f, 0.45f, "last", true));
                AddAfterDelete(xy, xy.DeleteMarker, () => xy.AddMarker(0.35f, 0.45f, "last", true));
                // Closing both forms keeps later tests from finding these charts still open.
                uv.FindForm().Close();
                xy.FindForm().Close();
            });
        }
    }
}
