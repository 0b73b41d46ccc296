// Renderer stand-ins: what the device renderers of SignaturePad, TokenWebView, PdfWebView and ImageCropPage would do.
// No renderer runs here; strokes come from the console's `sign` command, web views print and fetch what they load,
// and the crop page keeps the whole picture.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Provider.Host
{
    public static class Renderers
    {
        /// <summary>
        /// Both tables keep a value only while its view is alive, so a discarded page takes its
        /// strokes and its cached web line with it.
        /// </summary>
        private static readonly ConditionalWeakTable<SignaturePad, List<int[]>> strokes = new ConditionalWeakTable<SignaturePad, List<int[]>>();
        private static readonly ConditionalWeakTable<WebView, string> loaded = new ConditionalWeakTable<WebView, string>();

        /// <summary>Gives a signature pad its save and blank checks (once).</summary>
        public static int Attach(SignaturePad pad)
        {
            // The factory runs only the first time a pad is seen, so the delegates are set once
            // and share this one list. IsBlank turns false after the first Sign, and SaveImage
            // draws every stroke so far.
            var lines = strokes.GetValue(pad, p =>
            {
                var list = new List<int[]>();
                p.IsBlank = () => list.Count == 0;
                p.SaveImage = (folder, name) =>
                {
                    var file = name + ".png";
                    // The file is written into the given folder, but only its name is returned.
                    File.WriteAllBytes(Path.Combine(folder, file), Png(200, 80, list));
                    return file;
                };
                return list;
            });
            return lines.Count;
        }

        /// <summary>One stroke across the pad, as a finger would draw it.</summary>
        public static void Sign(SignaturePad pad)
        {
            // Attach runs first, so a pad that was never rendered still gets its list and
            // delegates.
            Attach(pad);
            strokes.TryGetValue(pad, out var lines);
            var n = lines.Count;
            // Each stroke runs from x 10 to 190, with its ends shifting as the count grows: the
            // first goes (10,10)-(190,70), the second (10,17)-(190,59) and the third
            // (10,24)-(190,48). The modulo keeps both ends inside the 200 by 80 image.
            lines.Add(new[] { 10, 10 + (n * 7) % 60, 190, 70 - (n * 11) % 60 });
        }

        /// <summary>The crop page's renderer: the user accepts the whole picture as the crop, and the page closes with it.</summary>
        public static void Crop(ImageCropPage page)
        {
            // The result fields are set before the page is popped.
            page.croppedImage = page.Image;
            page.DidCrop = true;
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>Loads what a web view shows: the TokenWebView's URL (WebViewPage builds it from HostUrl) with its cookies and token, or a PDF's address.</summary>
        public static string Load(WebView view)
        {
            string address;
            if (view is TokenWebView token)
            {
                address = token.Url;
            }
            else if (view is PdfWebView pdf)
            {
                address = pdf.Uri;
            }
            else
            {
                address = (view.Source as UrlWebViewSource)?.Url;
            }
            if (string.IsNullOrEmpty(address)) return "web: (nothing to load)";
            // A view already loaded from this address returns its stored line without fetching
            // again. A changed address fetches anew.
            if (loaded.TryGetValue(view, out var shown) && shown.StartsWith(address + " ")) return shown;
            string result;
            try
            {
                // A local file is not opened, only measured.
                if (File.Exists(address))
                {
                    result = address + " -> file of " + new FileInfo(address).Length + " bytes";
                }
                else
                {
                    // A TokenWebView sends its own cookie container, and other views get an empty
                    // one.
                    var handler = new HttpClientHandler { CookieContainer = (view as TokenWebView)?.Cookies ?? new CookieContainer() };
                    using (var client = new HttpClient(handler))
                    {
                        var request = new HttpRequestMessage(HttpMethod.Get, address);
                        // The bearer token is added only while App.CurrentUser is set.
                        if (view is TokenWebView tokenView && App.CurrentUser != null)
                            request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + tokenView.Token);
                        var response = client.SendAsync(request).GetAwaiter().GetResult();
                        var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        // The summary is the status code with the page's title, or with the
                        // content type when the body has no title, for example "... -> 200 Sign
                        // in".
                        var title = Regex.Match(body, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                        result = address + " -> " + (int)response.StatusCode + " " + (title.Length > 0 ? title : response.Content.Headers.ContentType?.ToString());
                        // When the status is not a success, the TokenWebView's source is switched
                        // to its ErrorPage HTML.
                        if (!response.IsSuccessStatusCode && view is TokenWebView errorView)
                            errorView.Source = new HtmlWebViewSource { Html = errorView.ErrorPage };
                    }
                }
            }
            catch (Exception e)
            {
                result = address + " -> " + e.Message;
            }
            // The stored line always starts with the address and a space, which the cache check
            // above relies on.
            result = address + " " + result.Substring(address.Length);
            loaded.AddOrUpdate(view, result);
            return result;
        }

        // A grey-scale PNG of the strokes.
        private static byte[] Png(int width, int height, List<int[]> lines)
        {
            // Pixels hold 255 where a stroke passes. Each stroke is sampled at 201 evenly spaced
            // points using integer division, and points outside the image are dropped.
            var pixels = new byte[height, width];
            foreach (var l in lines)
            {
                for (var t = 0; t <= 200; t++)
                {
                    var x = l[0] + (l[2] - l[0]) * t / 200;
                    var y = l[1] + (l[3] - l[1]) * t / 200;
                    if (x >= 0 && x < width && y >= 0 && y < height) pixels[y, x] = 255;
                }
            }
            var raw = new MemoryStream();
            for (var y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                // Each row starts with a 0 byte, which PNG reads as no filter. Values are
                // inverted, so the background is white and the strokes are black.
                for (var x = 0; x < width; x++) raw.WriteByte((byte)(255 - pixels[y, x]));
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            // IHDR holds the width and height as big-endian values, followed by the fixed format
            // bytes.
            Chunk(png, "IHDR", Be(width).Concat(Be(height)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray());
            var data = new MemoryStream();
            // Passing true leaves the data stream open, so it can still be read after disposing
            // the zlib stream flushes the compressed bytes into it.
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// Writes the four bytes most significant first, so 200 gives 0,0,0,200.
        /// </summary>
        private static byte[] Be(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        private static void Chunk(Stream s, string type, byte[] data)
        {
            // The CRC covers the type and the data, while the length field counts only the data.
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(Be(data.Length), 0, 4);
            s.Write(typed, 0, typed.Length);
            s.Write(Be((int)System.IO.Hashing.Crc32.HashToUInt32(typed)), 0, 4);
        }
    }
}
