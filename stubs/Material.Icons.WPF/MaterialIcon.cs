// Stand-in for the Material.Icons.WPF icon control, which the package registry does not serve.
// It draws the icon of its Kind from the path data that the Material.Icons package holds.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Material.Icons.WPF
{
    public class MaterialIcon : Control
    {
        // The package's path data is drawn on a 24 x 24 canvas.
        const double iconSize = 24;

        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(MaterialIconKind), typeof(MaterialIcon),
            new FrameworkPropertyMetadata(default(MaterialIconKind), FrameworkPropertyMetadataOptions.AffectsRender));

        static MaterialIcon()
        {
            ForegroundProperty.OverrideMetadata(typeof(MaterialIcon),
                new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
        }

        public MaterialIconKind Kind
        {
            get { return (MaterialIconKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            double size = Math.Min(iconSize, Math.Min(constraint.Width, constraint.Height));
            return new Size(size, size);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Geometry geometry = Geometry.Parse(MaterialIconDataProvider.GetData(Kind)).Clone();
            double scale = Math.Min(ActualWidth, ActualHeight) / iconSize;
            geometry.Transform = new ScaleTransform(scale, scale);
            drawingContext.DrawGeometry(Foreground, null, geometry);
        }
    }
}
