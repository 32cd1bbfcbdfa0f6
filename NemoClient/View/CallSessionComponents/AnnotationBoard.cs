using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using NemoClient.ViewModel;
using NemoFramework.Module.WebSocket;
using WinXYSDK;

namespace NemoClient.View.CallSessionComponents
{
    /// <summary>
    /// Drawing surface of the annotation and whiteboard windows, in board coordinates: draws a line
    /// with the current tool, hands each finished line to LineDrawn and draws the lines received.
    /// </summary>
    public class AnnotationBoard : Canvas
    {
        // A layered window lets the mouse through its fully transparent pixels only, so a drawing
        // tool needs an almost transparent background and the pointer a transparent one.
        private static readonly Brush HitBrush = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
        private DrawingTools mTool;
        private Polyline mLine;
        public Action<DrawLineResponseData> LineDrawn;

        public AnnotationBoard()
        {
            SwitchTool(new DrawTool(DrawObject.DrawObjectTools.Nothing));
        }

        public void SwitchTool(DrawingTools tool)
        {
            mTool = tool;
            Background = tool.Brush == null ? Brushes.Transparent : HitBrush;
        }

        public void DrawLine(DrawLineResponseData data)
        {
            Children.Add(DrawObject.ToPolyline(data));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (mTool.Brush == null) return;
            mLine = new Polyline { Stroke = mTool.Brush, StrokeThickness = mTool.Width, StrokeLineJoin = PenLineJoin.Round };
            mLine.Points.Add(e.GetPosition(this));
            Children.Add(mLine);
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            mLine?.Points.Add(e.GetPosition(this));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (mLine == null) return;
            ReleaseMouseCapture();
            LineDrawn?.Invoke(DrawObject.ToData(mLine));
            mLine = null;
        }
    }

    /// <summary>
    /// One line on the board, and its form as SDK line data (colour "#AARRGGBB", width, x,y pairs).
    /// </summary>
    public class DrawObject
    {
        /// <summary>
        /// Shape a DrawTool draws; Nothing is a free line, the only one offered.
        /// </summary>
        public enum DrawObjectTools { Nothing }

        public static DrawLineResponseData ToData(Polyline line)
        {
            return new DrawLineResponseData
            {
                color = ((SolidColorBrush)line.Stroke).Color.ToString(),
                width = line.StrokeThickness,
                points = line.Points.SelectMany(p => new[] { p.X, p.Y }).ToArray()
            };
        }

        public static Polyline ToPolyline(DrawLineResponseData data)
        {
            Polyline line = new Polyline
            {
                Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(data.color)),
                StrokeThickness = data.width,
                StrokeLineJoin = PenLineJoin.Round
            };
            for (int i = 0; i + 1 < data.points.Length; i += 2)
            {
                line.Points.Add(new Point(data.points[i], data.points[i + 1]));
            }
            return line;
        }
    }

    /// <summary>
    /// Base of the annotation tools: the brush and width a new line takes; a tool with no brush
    /// draws nothing. The brush is read when a line starts, so it has the colour set then.
    /// </summary>
    public class DrawingTools
    {
        public virtual Brush Brush => null;
        public double Width { get; protected set; }

        public static bool isFixedMark(AnnotationModeManaged mode)
        {
            return mode == AnnotationModeManaged.ANNOT_MODE_FIXEDMARK;
        }
    }

    /// <summary>
    /// Points only: the board draws nothing and lets the mouse through to the window below.
    /// </summary>
    public class PointerTool : DrawingTools
    {
    }

    /// <summary>
    /// Pen in the current colour, in the pen width set when the tool is made.
    /// </summary>
    public class DrawTool : DrawingTools
    {
        public DrawTool(DrawObject.DrawObjectTools shape)
        {
            Width = AnnotationPropViewModel.GetInstance().PenWidth;
        }

        public override Brush Brush => new SolidColorBrush(AnnotationPropViewModel.GetInstance().Color);
    }

    /// <summary>
    /// Highlighter: the colour at half its alpha, in the mark width.
    /// </summary>
    public class MarkTool : DrawingTools
    {
        public MarkTool()
        {
            Width = AnnotationPropViewModel.GetInstance().MarkWidth;
        }

        public override Brush Brush
        {
            get
            {
                Color c = AnnotationPropViewModel.GetInstance().Color;
                return new SolidColorBrush(Color.FromArgb((byte)(c.A / 2), c.R, c.G, c.B));
            }
        }
    }

    /// <summary>
    /// Mark of the fixed-mark mode; it draws as MarkTool does.
    /// </summary>
    public class FixedMarkTool : MarkTool
    {
    }
}
