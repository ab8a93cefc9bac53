using System;
using System.Net;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Widget;
using Android.Views;
	
namespace ALNERA.Android.Common
{
	/// <summary>
	/// Helpers that fetch an image over HTTP and put the decoded bitmap on a layout background, an
	/// ImageView or a menu item.
	/// </summary>
	public class DownloadManager
    {
        /// <summary>
        /// Parse and create the image from a given URL asynchronously
        /// </summary>
        /// <param name="uri">The image URL</param>
        /// <param name="llimage">The LinearLayout whose background will show the image</param>
        public async static Task FromUrl(string uri, LinearLayout llimage)
        {
            // The method returns as soon as the download starts. The image is applied later in the
            // completion handler, so the returned task does not track the download.
            try
            {
                WebClient webClient = new WebClient();
                // Registered before DownloadDataAsync so the completion event cannot be missed.
                // Reading e.Result throws if the download failed or was cancelled, and the view
                // then keeps its current look.
                webClient.DownloadDataCompleted += (s, e) =>
                {
                    try
                    {
                        var bytes = e.Result;
                        // Missing or empty data leaves the current background unchanged.
                        if (bytes != null && bytes.Length > 0)
                        {
                            // DecodeByteArray returns null for bytes that are not a decodable
                            // image.
                            var bmp = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                            llimage.Background = new BitmapDrawable(bmp);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    // Runs after the try/catch, so the client is released whether or not the image
                    // was applied.
                    webClient.Dispose();
                };
                // A malformed or relative URL makes the Uri constructor throw, and nothing is
                // downloaded.
                var urlImage = new Uri(uri);
                webClient.DownloadDataAsync(urlImage);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same flow as FromUrl, but the bitmap becomes the ImageView's content.
        /// </summary>
        public async static Task FromUrlImage(string uri, ImageView image)
        {
            try
            {
                WebClient webClient = new WebClient();
                webClient.DownloadDataCompleted += (s, e) =>
                {
                    try
                    {
                        var bytes = e.Result;
                        if (bytes != null && bytes.Length > 0)
                        {
                            var bmp = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                            image.SetImageBitmap(bmp);

                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    webClient.Dispose();
                };
                var urlImage = new Uri(uri);
                webClient.DownloadDataAsync(urlImage);
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Same flow as FromUrl, but the bitmap becomes the menu item's icon.
        /// </summary>
        public async static Task FromUrl(string uri, IMenuItem menuItem)
        {
            try
            {
                BitmapDrawable bitmapDrawable = new BitmapDrawable();
                WebClient webClient = new WebClient();
                webClient.DownloadDataCompleted += (s, e) =>
                {
                    try
                    {
                        var bytes = e.Result;
                        if (bytes != null && bytes.Length > 0)
                        {
                            var bmp = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                            bitmapDrawable = new BitmapDrawable(bmp);
                            menuItem.SetIcon(bitmapDrawable);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    webClient.Dispose();
                };
                var urlImage = new Uri(uri);
                webClient.DownloadDataAsync(urlImage);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
