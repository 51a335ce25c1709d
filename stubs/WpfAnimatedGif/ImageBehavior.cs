// Replacement for the WpfAnimatedGif package (not served): the one member 013 calls. It shows a GIF's frames in
// turn on the Image, forever, at each frame's delay (100 ms where the file gives none).
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static void SetAnimatedSource(Image image, ImageSource source)
        {
            image.BeginAnimation(Image.SourceProperty, null);
            image.Source = source;
            if (!(source is BitmapImage bitmap) || bitmap.UriSource == null)
            {
                return;
            }

            // A component path ("/Assembly;component/...") is a pack URI of the application.
            var uri = bitmap.UriSource.IsAbsoluteUri ? bitmap.UriSource : new Uri(new Uri("pack://application:,,,"), bitmap.UriSource);
            var decoder = BitmapDecoder.Create(uri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            if (decoder.Frames.Count < 2)
            {
                return;
            }

            var animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever };
            var time = TimeSpan.Zero;
            foreach (var frame in decoder.Frames)
            {
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(frame, KeyTime.FromTimeSpan(time)));
                var delay = (frame.Metadata as BitmapMetadata)?.GetQuery("/grctlext/Delay") is ushort hundredths && hundredths > 0 ? hundredths * 10 : 100;
                time += TimeSpan.FromMilliseconds(delay);
            }

            animation.Duration = time;
            image.BeginAnimation(Image.SourceProperty, animation);
        }
    }
}
