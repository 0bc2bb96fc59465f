/*
 * Base class for converters; ProvideValue returns the instance itself, so XAML can use a converter
 * directly as a markup extension.
 */
#pragma warning disable 1591
namespace VelneTra.Controls.Utils
{
    using System;
    using System.Windows.Markup;

    internal abstract class BasicConverter : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
#pragma warning restore 1591
