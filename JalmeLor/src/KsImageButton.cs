/*
 * Defines a button, marked obsolete, that exposes image and caption settings as dependency
 * properties a style can bind to: image size, stretch, source path, caption text and a layout from
 * ImageDisplayMode. The static constructor registers each property with its default before any
 * instance exists and points the default style key at this type. Each CLR property only forwards
 * to GetValue or SetValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JalmeLor
{
    [Obsolete("Bude odstraneno. (Novak)")]
    public class KsImageButton : Button
    {
        /// <summary>
        /// Assigned once in the static constructor; the getters cast stored values, so they must
        /// match the registered types: int for width and height, bool for stretch, string for
        /// source and text.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty;
        public static readonly DependencyProperty ImageStretchProperty;
        public static readonly DependencyProperty ImageHeightProperty;
        public static readonly DependencyProperty ImageSourceProperty;
        public static readonly DependencyProperty TextProperty;
        public static readonly DependencyProperty DisplayModeProperty;

        static KsImageButton()
        {
            // Defaults apply until something sets a value: width 100, height 26, no stretch,
            // source Images/test.png, text (N/A), mode ImageAboveText.
            ImageWidthProperty = DependencyProperty.Register(
                 "ImageWidth",
                 typeof(int),
                 typeof(KsImageButton),
                 new FrameworkPropertyMetadata(100));


            ImageStretchProperty = DependencyProperty.Register(
                 "ImageStretch",
                 typeof(bool),
                 typeof(KsImageButton),
                 new FrameworkPropertyMetadata(false));

            ImageHeightProperty = DependencyProperty.Register(
                "ImageHeight",
                typeof(int),
                typeof(KsImageButton),
                new FrameworkPropertyMetadata(26));

            ImageSourceProperty = DependencyProperty.Register(
                "ImageSource",
                typeof(string),
                typeof(KsImageButton),
                new FrameworkPropertyMetadata("Images/test.png"));
            
            TextProperty = DependencyProperty.Register(
               "Text",
               typeof(string),
               typeof(KsImageButton),
               new FrameworkPropertyMetadata("(N/A)"));

            DisplayModeProperty = DependencyProperty.Register(
                "DisplayMode",
                typeof(ImageDisplayMode),
                typeof(KsImageButton),
                new FrameworkPropertyMetadata(ImageDisplayMode.ImageAboveText));

            // Without this override the button would take the plain Button style rather than one
            // keyed by KsImageButton.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(KsImageButton), new FrameworkPropertyMetadata(typeof(KsImageButton)));
        }

        [System.ComponentModel.Category("ImageButton")]
        public ImageDisplayMode DisplayMode
        {
            get { return (ImageDisplayMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        /// <summary>
        /// šířka obrázku uvnitř tlačítka
        /// </summary>
        public int ImageWidth
        {
            get { return (int)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// Stretch of the Image if true
        /// </summary>
        public bool ImageStretch
        {
            get { return (bool)GetValue(ImageStretchProperty); }
            set { SetValue(ImageStretchProperty, value); }
        }
        /// <summary>
        /// výška obrázku uvnitř tlačítka
        /// </summary>
        public int ImageHeight
        {
            get { return (int)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// zdrojový soubor obrázku pro tlačítko
        /// </summary>
        public string ImageSource
        {
            // A path string, not an ImageSource object, so turning it into a picture is left to
            // whatever binds to it.
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// text tlačítka
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Returns true only for a boxed ImageDisplayMode; a boxed int such as 1 gives false even
        /// though 1 equals ImageAboveText.
        /// </summary>
        public static bool displaymodevalidate(object value)
        {
            return value is ImageDisplayMode;
        }
    }

    /// <summary>
    /// Values start at 1, so default(ImageDisplayMode), which is 0, names none of the four layouts;
    /// the registration avoids it by defaulting to ImageAboveText.
    /// </summary>
    public enum ImageDisplayMode
    {
        ImageAboveText = 1,
        TextAboveImage = 2,
        ImageBeforeText = 3,
        TextBeforeImage = 4
    }
}
