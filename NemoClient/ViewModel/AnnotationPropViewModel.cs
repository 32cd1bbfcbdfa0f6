using System.Windows.Media;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// Colour, widths and mode of annotation, one set for the whole program; a tool takes them
    /// when it is made.
    /// </summary>
    public class AnnotationPropViewModel
    {
        private static AnnotationPropViewModel mInstance = new AnnotationPropViewModel();

        public static AnnotationPropViewModel GetInstance()
        {
            return mInstance;
        }

        public Color Color { get; set; } = Colors.Red;
        public int PenWidth { get; set; } = 4;
        public int MarkWidth { get; set; } = 20;
        public int EraserWidth { get; set; } = 20;
        public AnnotationModeManaged Mode { get; set; } = AnnotationModeManaged.ANNOT_MODE_DRAW;
    }
}
