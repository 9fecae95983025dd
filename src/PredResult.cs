/*
 * Draws a red downward arrow with a centred name label for each entry in the "details" object of a
 * successful JSON result. Each entry's two points are mapped through Matrix before drawing, so
 * Matrix must be set before drawZzsb is called.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace TestInterface
{
    /// <summary>
    /// Predict的推理结果数据结构定义
    /// </summary>
    class PredResult
    {
        private TransformMatrix matrix;

        internal TransformMatrix Matrix
        {
            set { matrix = value; }
            get { return matrix; }
        }
        private int ARROW_HEIGHT = 32;
        private int ARROW_WIDTH = 8;

        public void drawZzsb(Graphics g, dynamic jsonResult)
        {
            // Clears any transform on the Graphics so that only Matrix positions the drawing.
            g.ResetTransform();
            if (jsonResult == null)
                return;

            bool success = jsonResult["success"];
            dynamic content = jsonResult["content"];
            if (!(success && content.ToString().Length > 0))
            {
                return;
            }

            // Each key is a label, and its value holds the score followed by four coordinates.
            DynamicJsonConverter.DynamicJsonObject details = content["details"];
            if (details == null) 
                return;
            
            foreach (var key in details._dictionary.Keys)
            {
                string name = key;
                dynamic value = details._dictionary[key];
                float score = Convert.ToSingle(string.Format("{0:N4}", value[0]));
                // Convert.ToInt16 throws for coordinates outside -32768 to 32767.
                int x = Convert.ToInt16(value[1][0]);
                int y = Convert.ToInt16(value[1][1]);
                int w = Convert.ToInt16(value[1][2]);
                int h = Convert.ToInt16(value[1][3]);
                Point[] ps = new Point[] { new Point(x, y), new Point(w, h) };
                ps = matrix.TransformPoints(ps);
                // The arrow tip is the midpoint of the two mapped points, so (10,20) and (110,60)
                // give (60,40).
                DrawZz(g, ps[0].X + (ps[1].X - ps[0].X) / 2, ps[0].Y + (ps[1].Y - ps[0].Y) / 2, name);
            }
           
        }
        public void drawBzpj(Graphics g, dynamic jsonResult)
        {
            // Only resets the transform and draws nothing.
            g.ResetTransform();
        }
        private void DrawZz(Graphics g,int x, int y, string name)
        {
            Pen pen = new Pen(Color.Red,4.0f);
            g.DrawLine(pen, x, y - ARROW_HEIGHT, x, y);
            g.DrawLine(pen, x-2, y, x + ARROW_WIDTH, y - ARROW_WIDTH);
            g.DrawLine(pen, x - ARROW_WIDTH, y - ARROW_WIDTH, x + 2, y);

            StringFormat StrFmt = new StringFormat();
            StrFmt.LineAlignment = StringAlignment.Center;//文本垂直方向居中
            StrFmt.Alignment = StringAlignment.Center;//文本的水平方向居中
            // A 500 by 30 box sits just above the shaft and is centred on x, so x=60, y=40 gives
            // (-190,-22).
            RectangleF rect = new RectangleF(x-250,y-ARROW_HEIGHT-30,500,30);//矩形

            g.DrawString(name, new Font("Verdana", 20), Brushes.Red, rect, StrFmt);

        }
    }
}
