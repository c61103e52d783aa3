/*
 * Turns a file path bound from data into a fully loaded BitmapImage. Convert accepts only string
 * values and delegates to the static ConvertToImage, which can also be called directly. A missing
 * file or an I/O failure gives null, so the target shows no image.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using System.Diagnostics;
using System.Windows;

namespace EcgReport.Data.Converters
{
   public class PathToBitmapImageConverter : IValueConverter
   {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public static BitmapImage ConvertToImage(string path)
      {
          BitmapImage picture = null;

          // A missing file returns null before any stream is opened.
          if ( !File.Exists( path ) )
              return null;

          try
          {
              picture = new BitmapImage();
              picture.BeginInit();
              picture.StreamSource = new FileStream( path, FileMode.Open, FileAccess.Read );
              // OnLoad makes EndInit read the whole stream into memory, which is why the stream
              // can be disposed right afterwards without losing the image.
              picture.CacheOption = BitmapCacheOption.OnLoad;
              picture.EndInit();
              picture.StreamSource.Dispose();
          }
          catch ( IOException ex )
          {
              // Only IOException is caught here; other exception types propagate to the caller.
              Trace.WriteLine("Could not initialize image cache:" + ex.Message);
              picture = null;
          }

          return picture;
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

      #region IValueConverter Members

      public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
          if ( value == null )
              return null;

          // Non-string values, such as a Uri, give null rather than being converted.
          if ( !( value is string ) )
              return null;

          string path = value as string;
          return ConvertToImage( path );
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         throw new NotSupportedException();
      }

      #endregion IValueConverter Members
   }
}
