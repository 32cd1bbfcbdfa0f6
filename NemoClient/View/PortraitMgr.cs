/*
 * Serves images for URLs from a file cache. Each file is named by the uppercase hex MD5 of the
 * URL's UTF-8 bytes and sits in the portrait directory. A lookup that finds a readable file
 * returns it at once. Otherwise it queues a download on a pool thread into a temporary file, moves
 * that file into place and calls back, while the caller gets the default image or null. One static
 * instance serves every caller, and isDefaultUserImage tells the placeholder from a real image by
 * reference.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using log4net;
using NemoClient.Common;

namespace NemoClient.View
{
    /// <summary>
    /// Portraits and logos by URL, cached as files under AppPathUtils.GetPortraitDir().
    /// </summary>
    public class PortraitMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(PortraitMgr).Name);
        private static PortraitMgr instance = new PortraitMgr();

        public static PortraitMgr getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Returns the cached image of url at once. Otherwise it starts a download and returns the
        /// default contact image (or null when useDefault is false); when the download is done,
        /// onDownloaded(url, localFile) is called on the download thread.
        /// </summary>
        public BitmapImage getPortait(string url, Action<string, string> onDownloaded, bool useDefault)
        {
            BitmapImage defaultImage = useDefault ? (BitmapImage)Application.Current.FindResource("imageDefaulContact") : null;
            if (string.IsNullOrEmpty(url))
            {
                return defaultImage;
            }
            string localFile = Path.Combine(AppPathUtils.GetPortraitDir(), FileNameOf(url));
            if (File.Exists(localFile))
            {
                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad reads the whole file during EndInit, so a corrupt file fails here and
                    // not later, and the file is not held open afterwards.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(localFile, UriKind.Absolute);
                    image.EndInit();
                    return image;
                }
                catch (Exception e)
                {
                    log.Warn("bad cached portrait " + localFile, e);
                    // Deleting the unreadable file lets the download below fetch it again.
                    File.Delete(localFile);
                }
            }
            ThreadPool.QueueUserWorkItem(state => Download(url, localFile, onDownloaded));
            return defaultImage;
        }

        /// <summary>
        /// The enterprise logo; fetched and cached like a portrait.
        /// </summary>
        public BitmapImage getPortaitCustomization(string url, Action<string, string> onDownloaded, bool useDefault)
        {
            return getPortait(url, onDownloaded, useDefault);
        }

        public bool isDefaultUserImage(BitmapImage image)
        {
            return image == null || ReferenceEquals(image, Application.Current.FindResource("imageDefaulContact"));
        }

        private void Download(string url, string localFile, Action<string, string> onDownloaded)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(localFile));
                // Writing to a .tmp file and moving it afterwards keeps localFile from ever
                // holding a partly written image that getPortait would try to load.
                string tempFile = localFile + ".tmp";
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, tempFile);
                }
                // File.Move fails when the target exists, so any older copy is removed first.
                File.Delete(localFile);
                File.Move(tempFile, localFile);
                onDownloaded?.Invoke(url, localFile);
            }
            catch (Exception e)
            {
                // A failed download is only logged; the callback is not called, and the next
                // request for the URL tries again.
                log.Warn("portrait download failed: " + url, e);
            }
        }

        private static string FileNameOf(string url)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Any URL becomes a 32-character hex name, so slashes or query strings in it never
                // reach the file system.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", string.Empty);
            }
        }
    }
}
