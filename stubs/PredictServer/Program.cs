// Stand-in for the prediction server that TestInterface talks to: POST /zzsb finds the
// dark regions of the image, POST /bzpj gives the dark share inside the viewport
// ("no viewport" when it is sent as null).
// Usage: PredictServer.exe [port] [um_per_pix] [zoom_key]   (defaults 8000 2 100)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace PredictServer
{
    public static class Program
    {
        static double umPerPix = 2;
        static int zoomKey = 100;

        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "8000";
            if (args.Length > 1) umPerPix = double.Parse(args[1], CultureInfo.InvariantCulture);
            if (args.Length > 2) zoomKey = int.Parse(args[2]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("Listening on http://localhost:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod != "POST" || (path != "/zzsb" && path != "/bzpj"))
                    context.Response.StatusCode = 404;
                else
                {
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes(Answer(path, body));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                }
                context.Response.Close();
            }
        }

        static string Answer(string path, string body)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            Dictionary<string, object> details = new Dictionary<string, object>();
            string title;
            try
            {
                Dictionary<string, object> request = serializer.Deserialize<Dictionary<string, object>>(body);
                object image;
                if (!request.TryGetValue("image", out image) || "".Equals(image))
                    return Failure(serializer, "no image");
                if (path == "/bzpj" && request["viewport"] == null)
                    return Failure(serializer, "no viewport");
                bool[,] dark;
                try
                {
                    using (Bitmap bitmap = new Bitmap(new MemoryStream(Convert.FromBase64String((string)image))))
                        dark = Dark(bitmap);
                }
                catch (Exception)
                {
                    return Failure(serializer, "the image does not decode");
                }
                title = path == "/zzsb" ? Zzsb(dark, details) : Bzpj(dark, (Dictionary<string, object>)request["viewport"]);
            }
            catch (Exception ex)
            {
                return Failure(serializer, ex.Message);
            }
            Dictionary<string, object> additional = new Dictionary<string, object> { { "um_per_pix", umPerPix }, { "zoom_key", zoomKey }, { "pred_image", "" } };
            Dictionary<string, object> content = new Dictionary<string, object> { { "title", title }, { "additional", additional }, { "details", details } };
            return serializer.Serialize(new Dictionary<string, object> { { "success", true }, { "content", content } });
        }

        static string Failure(JavaScriptSerializer serializer, string why)
        {
            return serializer.Serialize(new Dictionary<string, object> { { "success", false }, { "content", new Dictionary<string, object> { { "title", why } } } });
        }

        // pixels darker than mid-grey
        static bool[,] Dark(Bitmap bitmap)
        {
            bool[,] dark = new bool[bitmap.Width, bitmap.Height];
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    dark[x, y] = c.R + c.G + c.B < 3 * 128;
                }
            return dark;
        }

        // each connected dark region of more than a few pixels: [dark share of its box, [x1, y1, x2, y2]]
        static string Zzsb(bool[,] dark, Dictionary<string, object> details)
        {
            int w = dark.GetLength(0), h = dark.GetLength(1);
            bool[,] seen = new bool[w, h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    if (!dark[x, y] || seen[x, y]) continue;
                    int x1 = x, y1 = y, x2 = x, y2 = y, count = 0;
                    Stack<Point> stack = new Stack<Point>();
                    stack.Push(new Point(x, y));
                    seen[x, y] = true;
                    while (stack.Count > 0)
                    {
                        Point p = stack.Pop();
                        count++;
                        x1 = Math.Min(x1, p.X); y1 = Math.Min(y1, p.Y);
                        x2 = Math.Max(x2, p.X); y2 = Math.Max(y2, p.Y);
                        foreach (Point q in new[] { new Point(p.X + 1, p.Y), new Point(p.X - 1, p.Y), new Point(p.X, p.Y + 1), new Point(p.X, p.Y - 1) })
                            if (q.X >= 0 && q.Y >= 0 && q.X < w && q.Y < h && dark[q.X, q.Y] && !seen[q.X, q.Y])
                            {
                                seen[q.X, q.Y] = true;
                                stack.Push(q);
                            }
                    }
                    if (count < 10) continue;
                    double share = Math.Round((double)count / ((x2 - x1 + 1) * (y2 - y1 + 1)), 4);
                    details["dark" + (details.Count + 1)] = new object[] { share, new[] { x1, y1, x2, y2 } };
                }
            return details.Count + " dark regions";
        }

        // dark share inside the viewport {type, x, y, w, h}: a circle for type "C", else a square
        static string Bzpj(bool[,] dark, Dictionary<string, object> viewport)
        {
            double x = Convert.ToDouble(viewport["x"]), y = Convert.ToDouble(viewport["y"]);
            double r = Convert.ToDouble(viewport["w"]) / 2, cx = x + r, cy = y + r;
            int inside = 0, count = 0;
            for (int px = Math.Max(0, (int)x); px < Math.Min(dark.GetLength(0), x + 2 * r); px++)
                for (int py = Math.Max(0, (int)y); py < Math.Min(dark.GetLength(1), y + 2 * r); py++)
                {
                    double dx = px + 0.5 - cx, dy = py + 0.5 - cy;
                    if ((string)viewport["type"] == "C" && dx * dx + dy * dy > r * r) continue;
                    inside++;
                    if (dark[px, py]) count++;
                }
            return "dark share " + (inside == 0 ? 0 : Math.Round((double)count / inside, 4)).ToString(CultureInfo.InvariantCulture);
        }
    }
}
