/*
 * xUnit tests drive formMain against the PredictServer program, which the static constructor
 * starts once on port 18000. Most tests draw a 600x400 image holding a square and a circle, open
 * it in the form, and then call Predict or send mouse events. They then render the picture box to
 * a bitmap and check pixel positions and the result box text against image coordinates mapped by
 * ToView.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TestInterface.Tests
{
    public class FormMainTests
    {
        /// <summary>
        /// Must match the port passed to the server in the static constructor.
        /// </summary>
        const string Server = "http://localhost:18000/";

        static FormMainTests()
        {
            // A background thread lets the endless listener loop die with the test process. The
            // one-second sleep gives HttpListener time to start before the first request.
            new Thread(() => PredictServer.Program.Main(new[] { "18000" })) { IsBackground = true }.Start();
            Thread.Sleep(1000);
        }

        // 600x400, white, a black square at 80..200 and a black circle at 350..490
        static formMain OpenShapes()
        {
            string path = Path.Combine(Path.GetTempPath(), "shapes.png");
            using (Bitmap bitmap = new Bitmap(600, 400))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                // A 121-pixel fill from 80 covers columns 80..200 and rows 100..220, the box zzsb
                // must report with share 1. The ellipse spans 350..490 with radius 70.5.
                g.FillRectangle(Brushes.Black, 80, 100, 121, 121);
                g.FillEllipse(Brushes.Black, 350, 180, 141, 141);
                bitmap.Save(path);
            }
            formMain form = new formMain();
            Find<TextBox>(form, "txtServer").Text = Server;
            form.OpenImage(path);
            return form;
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            // Searches child controls recursively by Name. If no control matches, the empty array
            // makes [0] throw IndexOutOfRangeException.
            return (T)form.Controls.Find(name, true)[0];
        }

        static Bitmap Paint(formMain form)
        {
            PictureBox view = Find<PictureBox>(form, "pictureBox");
            Bitmap bitmap = new Bitmap(view.Width, view.Height);
            // Renders the control, including what its Paint handler draws, without the form being
            // shown.
            view.DrawToBitmap(bitmap, new Rectangle(0, 0, view.Width, view.Height));
            return bitmap;
        }

        // where an image pixel stands in the view when fitted and centred
        static Point ToView(Bitmap view, float x, float y)
        {
            // For an 800x500 view the scale is min(1.333, 1.25) = 1.25, the image spans 750x500,
            // and pixel (0, 0) lands at (25, 0).
            float scale = Math.Min(view.Width / 600f, view.Height / 400f);
            return new Point((int)((view.Width - 600 * scale) / 2 + x * scale), (int)((view.Height - 400 * scale) / 2 + y * scale));
        }

        static void Mouse(Control control, string on, int x, int y)
        {
            // These On… methods are protected, so reflection calls them to raise the same events a
            // real drag would, reaching the handlers wired in the designer.
            typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void OpenShowsImageFittedAndCentredAfterRepaintAndResize()
        {
            formMain form = OpenShapes();
            // The same size twice checks a plain repaint, and 500x600 checks a real resize.
            foreach (Size size in new[] { form.ClientSize, form.ClientSize, new Size(500, 600) })
            {
                form.ClientSize = size;
                Bitmap view = Paint(form);
                int white = Color.White.ToArgb();
                // The white run along the middle row and column marks the image's edges. One pixel
                // of slack allows for rounding.
                int[] xs = Enumerable.Range(0, view.Width).Where(x => view.GetPixel(x, view.Height / 2).ToArgb() == white).ToArray();
                int[] ys = Enumerable.Range(0, view.Height).Where(y => view.GetPixel(view.Width / 2, y).ToArgb() == white).ToArray();
                Point first = ToView(view, 0, 0), last = ToView(view, 600, 400);
                Assert.InRange(xs.First() - first.X, -1, 1);
                // Adding 1 turns the last white pixel into an exclusive end, comparable with
                // ToView(600, 400).
                Assert.InRange(xs.Last() + 1 - last.X, -1, 1);
                Assert.InRange(ys.First() - first.Y, -1, 1);
                Assert.InRange(ys.Last() + 1 - last.Y, -1, 1);
            }
        }

        [Fact]
        public void ZzsbShowsAnswerAndArrowsAtDetailCentres()
        {
            formMain form = OpenShapes();
            form.Predict("zzsb");
            string answer = Find<TextBox>(form, "txtResult").Text;
            // The square fills its whole box, so its share is 1. It comes first because Zzsb scans
            // rows top-down and the square starts at row 100, above the circle's 180.
            Assert.Contains("\"dark1\":[1,[80,100,200,220]]", answer);
            Assert.Contains("\"dark2\":[", answer);
            Bitmap view = Paint(form);
            foreach (Point centre in new[] { ToView(view, 140, 160), ToView(view, 420, 250) })
            {
                // Ten pixels above each region's centre, (140,160) and (420,250), the drawn arrow
                // must be strongly red.
                Color arrow = view.GetPixel(centre.X, centre.Y - 10);
                Assert.True(arrow.R > 200 && arrow.G < 60, arrow.ToString());
            }
        }

        [Fact]
        public void PredictErrorsGoToResultBox()
        {
            formMain form = new formMain();
            TextBox result = Find<TextBox>(form, "txtResult");
            form.Predict("zzsb");
            Assert.Equal("No image opened", result.Text);

            form = OpenShapes();
            result = Find<TextBox>(form, "txtResult");
            // An unknown path gets 404 from the server, and that status must reach the result box.
            // The Paint call then makes sure drawing still succeeds after the failed request.
            Find<TextBox>(form, "txtServer").Text = Server + "none/";
            form.Predict("zzsb");
            Assert.Contains("404", result.Text);
            Paint(form);
        }

        [Fact]
        public void BzpjGivesDarkShareOfDraggedViewport()
        {
            formMain form = OpenShapes();
            TextBox result = Find<TextBox>(form, "txtResult");
            // no field before an answer gives the scale, nor while it is hidden
            form.Predict("bzpj");
            Assert.Contains("no viewport", result.Text);
            form.Predict("zzsb");
            form.Predict("bzpj");
            Assert.Contains("no viewport", result.Text);
            Find<CheckBox>(form, "chkViewport").Checked = true;
            PictureBox view = Find<PictureBox>(form, "pictureBox");
            Mouse(view, "OnMouseDown", 300, 200);
            Mouse(view, "OnMouseMove", 2000, 200);
            Mouse(view, "OnMouseUp", 2000, 200);
            Paint(form);
            form.Predict("bzpj");
            // a 350 pixel circle stopped at the right edge holds the whole dark circle (r 70.5) and none of the square
            string share = Regex.Match(result.Text, "dark share ([0-9.]+)").Groups[1].Value;
            // The dark circle's area π·70.5² ≈ 15615 over the viewport's π·175² ≈ 96211 gives
            // about 0.162, inside this window.
            Assert.InRange(double.Parse(share, CultureInfo.InvariantCulture), 0.157, 0.167);
        }
    }
}
