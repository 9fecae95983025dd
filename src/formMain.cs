/*
 * A WinForms client that fits an opened image into a picture box and lets the user drag a circular
 * or square viewport over it. It posts the image as base64 JPEG in JSON to a server endpoint named
 * by the button ("zzsb" or "bzpj"; the latter also sends the viewport), then shows and draws the
 * reply. The form creates one TransformMatrix and hands it to both Viewport and PredResult, so
 * resizing updates the image-to-control mapping they all draw with. The viewport stays inert until
 * a server reply supplies a usable um_per_pix and a nonzero zoom_key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace TestInterface
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Runs the message loop until the main form closes.
            Application.Run(new formMain());
        }
    }

    public partial class formMain : Form
    {
        TransformMatrix matrix = new TransformMatrix();
        Viewport viewport = new Viewport();
        PredResult predResult = new PredResult();
        Image image;
        string imagePath;
        string predType;
        /// <summary>
        /// Parsed server reply used for drawing; null until a request succeeds and reset before
        /// each new request or image.
        /// </summary>
        dynamic jsonResult;

        public formMain()
        {
            InitializeComponent();
            cmbType.SelectedIndex = 0;
            // The same TransformMatrix instance goes to both objects, so later SetArgs calls from
            // pictureBox_Resize reach them without re-assignment.
            viewport.Matrix = matrix;
            predResult.Matrix = matrix;
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Image files|*.jpg;*.jpeg;*.png;*.bmp;*.tif;*.tiff";
            if (dialog.ShowDialog() == DialogResult.OK)
                OpenImage(dialog.FileName);
        }

        internal void OpenImage(string path)
        {
            image = Image.FromFile(path);
            imagePath = path;
            // Clears the previous reply so it is not drawn over or attributed to the new image.
            jsonResult = null;
            txtResult.Text = "";
            // Centers the viewport in image pixel coordinates, e.g. a 1000x800 image gives (500,
            // 400).
            viewport.CX = image.Width / 2f;
            viewport.CY = image.Height / 2f;
            // Called directly so the fit scale is computed for the new image before the first
            // paint.
            pictureBox_Resize(null, null);
        }

        // 图像适应窗口并居中
        private void pictureBox_Resize(object sender, EventArgs e)
        {
            if (image == null) return;
            // The smaller ratio makes the whole image fit, e.g. box 800x600 and image 1600x900
            // give min(0.5, 0.667) = 0.5, filling the width with bands above and below.
            float scale = Math.Min((float)pictureBox.Width / image.Width, (float)pictureBox.Height / image.Height);
            matrix.SetArgs(pictureBox.Width, pictureBox.Height, image.Width, image.Height, scale);
            pictureBox.Invalidate();
        }

        private void pictureBox_Paint(object sender, PaintEventArgs e)
        {
            if (image == null) return;
            Graphics g = e.Graphics;
            // With this transform set, the image and viewport are drawn in image pixel
            // coordinates.
            g.Transform = matrix.GetMatrix();
            g.DrawImage(image, 0, 0, image.Width, image.Height);
            viewport.DrawViewport(g);
            // predType is only set by a successful Predict, so it selects which overlay matches
            // jsonResult.
            if (predType == "zzsb") predResult.drawZzsb(g, jsonResult);
            if (predType == "bzpj") predResult.drawBzpj(g, jsonResult);
        }

        private void btnZzsb_Click(object sender, EventArgs e)
        {
            Predict("zzsb");
        }

        private void btnBzpj_Click(object sender, EventArgs e)
        {
            Predict("bzpj");
        }

        // POST图像到服务器的zzsb或bzpj
        internal void Predict(string type)
        {
            if (imagePath == null)
            {
                txtResult.Text = "No image opened";
                return;
            }
            // The JSON is built by concatenation; base64 text needs no escaping, and a failed
            // encode yields an empty image string.
            string body = "{\"image\":\"" + Utils.decodeImageToBase64(imagePath) + "\"";
            if (type == "bzpj")
                body += ",\"viewport\":" + viewport.ToJson();
            body += "}";
            jsonResult = null;
            try
            {
                WebClient client = new WebClient();
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // The server box text is joined directly to the type with no separator, so it must
                // already end with whatever the endpoint path needs.
                string json = client.UploadString(txtServer.Text + type, body);
                txtResult.Text = json;
                // The typed parse is used only to pull scale data; the null-conditional skips it
                // when content is missing.
                Additional additional = Utils.Deserialize<Result>(json).content?.additional;
                if (additional != null)
                {
                    // These fields arrive as untyped objects; a value Convert cannot handle throws
                    // and the catch below shows its message.
                    viewport.Um_per_pix = Convert.ToSingle(additional.um_per_pix);
                    viewport.Zoom_key = Convert.ToInt32(additional.zoom_key);
                }
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                serializer.RegisterConverters(new[] { new DynamicJsonConverter() });
                // The same reply is parsed a second time into a dynamic object for the overlay
                // drawing code.
                jsonResult = serializer.Deserialize(json, typeof(object));
                // Set last, so a failed request leaves jsonResult null.
                predType = type;
            }
            catch (Exception ex)
            {
                txtResult.Text = ex.Message;
            }
            // Repaints whether or not the request succeeded.
            pictureBox.Invalidate();
        }

        /// <summary>
        /// Reads every viewport control on each change, so one shared handler keeps all settings in
        /// sync.
        /// </summary>
        private void viewport_Changed(object sender, EventArgs e)
        {
            if (chkViewport.Checked) viewport.Enable();
            else viewport.Disable();
            viewport.Type = cmbType.Text;
            viewport.Size = (float)numSize.Value;
            pictureBox.Invalidate();
        }

        private void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Coordinates are in control pixels; Viewport converts movement to image pixels using
            // the matrix scale.
            viewport.MouseDown(e.X, e.Y);
            pictureBox.Cursor = viewport.GetCursor();
        }

        private void pictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            viewport.MouseMove(e.X, e.Y);
            // Repaints only while a button is held, which is when Viewport moves its center.
            if (e.Button != MouseButtons.None) pictureBox.Invalidate();
        }

        private void pictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            viewport.MouseUp(e.X, e.Y);
            pictureBox.Cursor = viewport.GetCursor();
        }
    }

    [DataContract(Namespace = "TestInterface")]
    class Result
    {
        [DataMember(Order = 0)]
        public bool success { get; set; }
        [DataMember(Order = 1)]
        public Content content { get; set; }
    }

    [DataContract(Namespace = "TestInterface")]
    class Content
    {
        [DataMember(Order = 0)]
        public string title { get; set; }
        [DataMember(Order = 1)]
        public Additional additional { get; set; }
        [DataMember(Order = 2)]
        public Dictionary<string, object> details { get; set; }
    }

    /// <summary>
    /// Fields are typed object so DataContractJsonSerializer accepts whatever JSON type the server
    /// sends; Predict converts them.
    /// </summary>
    [DataContract(Namespace = "TestInterface")]
    class Additional
    {
        [DataMember(Order = 0)]
        public object um_per_pix { get; set; }

        [DataMember(Order = 1)]
        public object zoom_key { get; set; }
        [DataMember(Order = 2)]
        public object pred_image { get; set; }

    }

    class Utils
    {
        /// <summary>
        /// The throwaway instance only supplies the runtime type, so T needs a public parameterless
        /// constructor; malformed JSON throws to the caller.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            T instance = Activator.CreateInstance<T>();
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(instance.GetType());
                return (T)ser.ReadObject(ms);
            }
        }

        /// <summary>
        /// Re-encodes any loadable format as JPEG, so PNG, BMP or TIFF files are sent as JPEG; any
        /// failure returns an empty string and the message is dropped.
        /// </summary>
        public static string decodeImageToBase64(string path)
        {
            string base64Str = "";
            try
            {
                //Convert JPEG Image to a Base64 String Using C#
                Bitmap bmp = new Bitmap(path);
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                // Rewinds and copies the whole encoded stream into a byte array before closing it.
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                bmp.Dispose();
                base64Str = Base64Encode(Encoding.UTF8, arr);
            }
            catch (Exception ex)
            {
                string errormessage = ex.Message;
            }
            return base64Str;
        }

        /// <summary>
        /// Base64code
        /// </summary>
        /// <param name="encodeType">encoding type</param>
        /// <param name="source">to be coding bytes</param>
        /// <returns>base64Str</returns>
        public static string Base64Encode(Encoding encodeType, byte[] source)
        {
            string encode = string.Empty;
            try
            {
                encode = Convert.ToBase64String(source);
            }
            catch
            {
                encode = "";
            }
            return encode;
        }
        /// <summary>
        /// Base64code
        /// </summary>
        /// <param name="encodeType">encoding type</param>
        /// <param name="source">to be coding str</param>
        /// <returns>base64Str</returns>
        public static string Base64Encode(Encoding encodeType, string source)
        {
            string encode = string.Empty;
            byte[] bytes = encodeType.GetBytes(source);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = source;
            }
            return encode;
        }
        /// <summary>
        /// Base64decoding
        /// </summary>
        /// <param name="encodeType">encoding type</param>
        /// <param name="result">to be decoding str</param>
        /// <returns>decoded str</returns>
        public static string Base64Decode(Encoding encodeType, string result)
        {
            string decode = string.Empty;
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                decode = encodeType.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }
    }

    /// <summary>
    /// Maps image pixel coordinates to picture-box coordinates by scaling and then centering.
    /// </summary>
    class TransformMatrix
    {
        int view_width, view_height;

        public int View_width
        {
            get { return view_width; }
            set { view_width = value; }
        }
        public int View_height
        {
            get { return view_height; }
            set { view_height = value; }
        }

        int image_width, image_height;

        public int Image_width
        {
            get { return image_width; }
            set { image_width = value; }
        }
        public int Image_height
        {
            get { return image_height; }
            set { image_height = value; }
        }

        float scale;

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public void SetArgs(int vw, int vh, int iw, int ih, float scale)
        {
            this.view_height = vh;
            this.view_width = vw;
            this.image_width = iw;
            this.image_height = ih;
            this.scale = scale;
        }

        /// <summary>
        /// GetMatrix and TransformPoints both rebuild this single instance, and TransformPoints
        /// leaves it reset to identity.
        /// </summary>
        Matrix matrix = new Matrix();
        public Matrix GetMatrix()
        {
            matrix.Reset();
            matrix.Scale(scale, scale);
            // Scale prepends by default, so the translation is applied in image units before
            // scaling, hence the division by scale. Example: view 800x600, image 1600x900, scale
            // 0.5 give ty = (600 - 450) / 1 = 150 image pixels, i.e. 75 control pixels, centering
            // a 450-pixel-high picture.
            matrix.Translate((view_width - scale * image_width) / (scale * 2), (view_height - scale * image_height) / (scale * 2));
            return matrix;
        }
        public Point[] TransformPoints(Point[] points)
        {
            matrix.Reset();
            matrix.Scale(scale, scale);
            matrix.Translate((view_width - scale * image_width) / (scale * 2), (view_height - scale * image_height) / (scale * 2));
            // Transforms the array in place and returns that same array.
            matrix.TransformPoints(points);
            matrix.Reset();
            return points;
        }
    }

    /// <summary>
    /// Holds a viewport center in image pixels and a size converted to pixels with the server's
    /// um_per_pix and zoom_key; its last drawn corner is what ToJson reports.
    /// </summary>
    class Viewport
    {
        // property
        bool isEnabled = false;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        string type = "C";
        public string Type { get => type; set => type = value; }

        float size = 70;
        public float Size { get => size; set => size = value; }

        float cx, cy;
        public float CX { get => cx; set => cx = value; }
        public float CY { get => cy; set => cy = value; }

        //um/pixel logic size / pixel size
        float um_per_pix;
        public float Um_per_pix { get => um_per_pix; set => um_per_pix = value; }
        int zoom_key;
        public int Zoom_key { get => zoom_key; set => zoom_key = value; }
        TransformMatrix matrix;
        public TransformMatrix Matrix { get => matrix; set => matrix = value; }

        Cursor cursor = Cursors.Default;
        public Cursor GetCursor()
        {
            return cursor;
        }


        Point orgin = new Point();
        bool isDown = false;
        int x1, y1, x2, y2;
        public void MouseDown(int x, int y)
        {
            // The same four-part guard appears in MouseMove, DrawViewport and ToJson; the zoom_key
            // check also keeps GetSizePixcel from dividing by zero.
            if (um_per_pix < 0.00001f || matrix == null || !isEnabled || zoom_key == 0) return;
            orgin.X = x; orgin.Y = y;
            isDown = true;
            cursor = Cursors.NoMove2D;
        }
        public void MouseMove(int x, int y)
        {
            if (um_per_pix < 0.00001f || matrix == null || !isEnabled || zoom_key == 0) return;
            if (isDown)
            {
                float sizepix = GetSizePixcel();
                // Image bounds in image pixel coordinates, used untransformed for clamping.
                Point[] points = new Point[] {
                    new Point(0,0), new Point(matrix.Image_width, matrix.Image_height)
                };
                int x_ = x - orgin.X, y_ = y - orgin.Y;
                // Control-pixel movement divided by scale gives image pixels, e.g. a 10-pixel drag
                // at scale 0.5 moves the center 20 image pixels.
                cx += x_ / matrix.Scale;
                cy += y_ / matrix.Scale;
                // Moving the origin makes each move event apply only the delta since the previous
                // one.
                orgin.Y = y;
                orgin.X = x;
                // Keeps the whole viewport plus half a pixel inside the image, e.g. width 1000 and
                // sizepix 200 confine cx to [100.5, 899.5].
                if (cx <= (points[0].X + sizepix / 2 + 0.5f)) cx = points[0].X + sizepix / 2 + 0.5f;
                else if (cx >= (points[1].X - sizepix / 2 - 0.5f)) cx = points[1].X - sizepix / 2 - 0.5f;
                if (cy <= (points[0].Y + sizepix / 2 + 0.5f)) cy = points[0].Y + sizepix / 2 + 0.5f;
                else if (cy >= (points[1].Y - sizepix / 2 - 0.5f)) cy = points[1].Y - sizepix / 2 - 0.5f;
            }
        }
        /// <summary>
        /// Ends a drag unconditionally and ignores the coordinates, so it works even when the guard
        /// conditions fail.
        /// </summary>
        public void MouseUp(float x, float y)
        {
            isDown = false;
            cursor = Cursors.Default;
        }

        public void DrawViewport(Graphics g)
        {
            if (um_per_pix < 0.00001f || matrix == null || !isEnabled || zoom_key == 0) return;
            float penStroke = 1;
            // The red band's pen width scales with zoom_key, e.g. zoom_key 2 gives 100 units in
            // image space.
            float zoom_penStroke = zoom_key * 50f; //µm

            float sizepix = GetSizePixcel();
            if (isEnabled)
            {
                Pen pen = new Pen(Color.FromArgb(125, Color.Green), penStroke);
                Pen zoom_pen = new Pen(Color.FromArgb(125, Color.Red), zoom_penStroke);
                Point[] points = new Point[] { new Point((int)cx, (int)cy) };
                // The top-left corners are stored in fields because ToJson reports x1 and y1 from
                // the last paint. Example: cx 500, sizepix 200 give x1 = (int)(500 - 0.5 - 100) =
                // 399.
                x1 = (int)(points[0].X - penStroke / 2 - sizepix / 2);
                y1 = (int)(points[0].Y - penStroke / 2 - sizepix / 2);
                x2 = (int)(points[0].X - zoom_penStroke / 2 - sizepix / 2);
                y2 = (int)(points[0].Y - zoom_penStroke / 2 - sizepix / 2);
                if (type == "C")
                {
                    g.DrawEllipse(pen, x1, y1, sizepix + penStroke, sizepix + penStroke);
                    g.DrawEllipse(zoom_pen, x2, y2, sizepix + zoom_penStroke, sizepix + zoom_penStroke);
                }
                else
                {
                    g.DrawRectangle(pen, x1, y1, sizepix + penStroke, sizepix + penStroke);
                    g.DrawRectangle(zoom_pen, x2, y2, sizepix + zoom_penStroke, sizepix + zoom_penStroke);
                }
                // The label is drawn with the transform reset, so it sits unscaled at the
                // control's top-left corner.
                g.ResetTransform();

                Font font = new Font(new FontFamily("Microsoft Yahei"), 16, FontStyle.Regular, GraphicsUnit.Pixel);
                // Shows the same JSON that Predict sends for "bzpj".
                string str = this.ToJson();
                SizeF size = g.MeasureString(str, font);
                RectangleF rect = new RectangleF(0, 0, size.Width, size.Height);
                g.DrawString(str, font, Brushes.Blue, rect);
            }
        }

        public void Enable()
        {
            isEnabled = true;
        }
        public void Disable()
        {
            isEnabled = false;
        }

        /// <summary>
        /// Viewport side in image pixels, e.g. size 70, zoom_key 10, um_per_pix 2 give 70 * 1000 /
        /// 10 / 2 = 3500.
        /// </summary>
        public float GetSizePixcel()
        {
            return size * 1000 / zoom_key / um_per_pix; //pixel
        }

        public string ToJson()
        {
            // The literal null slots directly into Predict's request body.
            if (um_per_pix < 0.00001f || matrix == null || !isEnabled || zoom_key == 0) return "null"; //not shown, no field
            float sizepixel = GetSizePixcel();
            // The corner comes from the last DrawViewport, so it is zero if the viewport has never
            // been painted.
            Point[] points = new Point[] {
                new Point(x1, y1), new Point((int)(x1+sizepixel), (int)(y1+sizepixel))
            };
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.Append("\"type\":\"" + type + "\",");
            // Width and height come from truncated sums, e.g. x1 399 and sizepixel 200.7 give
            // (int)599.7 = 599, so w = 200.
            sb.Append("\"x\":" + points[0].X.ToString() + ",\"y\":" + points[0].Y.ToString() + ",\"w\":" + (points[1].X - points[0].X).ToString() + ",\"h\":" + (points[1].Y - points[0].Y).ToString());
            sb.Append("}");
            return sb.ToString();
        }
    }
}
