/*
 * Extends ContentControl so that each change of its Content property is also raised as a plain
 * ContentChanged event, and so that its default style comes from the theme dictionary inside this
 * assembly.
 */
using System.Windows;
using System.Windows.Controls;

// The default style of KsContentControl is in this assembly's Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace JalmeLor
{
    public class KsContentControl : ContentControl
    {
        public event DependencyPropertyChangedEventHandler ContentChanged;

        static KsContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(KsContentControl),
               new FrameworkPropertyMetadata(typeof(KsContentControl)));

            ContentProperty.OverrideMetadata(typeof(KsContentControl),
                new FrameworkPropertyMetadata(OnContentChanged));
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            KsContentControl obj = d as KsContentControl;

            // Raising is skipped when nobody subscribes; otherwise subscribers get the control as
            // sender plus the old and new content.
            if (obj.ContentChanged != null)
            {
                DependencyPropertyChangedEventArgs arg = new DependencyPropertyChangedEventArgs(
                    ContentProperty, e.OldValue, e.NewValue);

                obj.ContentChanged(obj, arg);
            }
        }
    }
}
