/*
 * Fetches an HTML page, collects every anchor href on it, resolves each one against the page
 * address and keeps those ending in .kcd as FileInfo name and URL pairs. Both public methods
 * follow the same steps over the shared static HttpClient. Each returns either a List<FileInfo> or
 * a message string, so callers must test the runtime type of the result. Network failures and any
 * other exception, including a malformed href, end the whole scan and come back as an error string
 * instead of a throw.
 */
namespace PlayDesigner.Data_Structures
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using HtmlAgilityPack;

    public class FileFinder
    {
        /// <summary>
        /// One client is shared by all instances and calls, so requests reuse its connections.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Each entry is matched against the end of the full resolved URL, ignoring case, so a link
        /// with a query string or fragment after .kcd is not kept.
        /// </summary>
        private static readonly string[] FileExtensions = new[] { ".kcd" };

        public async Task<object> ListFilesFromUrl1(string url)
        {
            try
            {
                var htmlContent = await client.GetStringAsync(url);

                var htmlDoc = new HtmlDocument();
                htmlDoc.LoadHtml(htmlContent);

                var files = new List<FileInfo>();

                var links = htmlDoc.DocumentNode.SelectNodes("//a[@href]");
                // SelectNodes yields null rather than an empty collection when no anchor matches.
                if (links != null)
                {
                    foreach (var link in links)
                    {
                        var href = link.GetAttributeValue("href", string.Empty);

                        var baseUri = new Uri(url);
                        var absoluteUri = new Uri(baseUri, href);
                        var absoluteUrl = absoluteUri.ToString();

                        if (Array.Exists(FileExtensions, ext => absoluteUrl.EndsWith(ext, StringComparison.OrdinalIgnoreCase)))
                        {
                            files.Add(new FileInfo
                            {
                                FileName = absoluteUrl.Substring(absoluteUrl.LastIndexOf('/') + 1),
                                Url = absoluteUrl
                            });
                        }
                    }
                }

                // The cast gives both branches the common type object. An empty list is reported
                // as the message and never returned.
                return files.Count > 0 ? (object)files : "No downloadable files found at the provided URL.";
            }
            catch (HttpRequestException httpEx)
            {
                return "Error accessing URL: " + httpEx.Message;
            }
            catch (Exception ex)
            {
                return "An error occurred: " + ex.Message;
            }
        }

        public async Task<object> ListFilesFromUrl(string url)
        {
            try
            {
                var htmlContent = await client.GetStringAsync(url);

                var htmlDoc = new HtmlDocument();
                htmlDoc.LoadHtml(htmlContent);

                var files = new List<FileInfo>();

                var links = htmlDoc.DocumentNode.SelectNodes("//a[@href]");
                if (links != null)
                {
                    foreach (var link in links)
                    {
                        var href = link.GetAttributeValue("href", string.Empty);

                        // Normalize the href to handle both relative and absolute URLs
                        var baseUri = new Uri(url);
                        var absoluteUri = new Uri(baseUri, href);
                        var absoluteUrl = absoluteUri.ToString();

                        if (Array.Exists(FileExtensions, ext => absoluteUrl.EndsWith(ext, StringComparison.OrdinalIgnoreCase)))
                        {
                            // FileName is the text after the last slash, so the example above
                            // yields a.KCD.
                            files.Add(new FileInfo
                            {
                                FileName = absoluteUrl.Substring(absoluteUrl.LastIndexOf('/') + 1),
                                Url = absoluteUrl
                            });
                        }
                    }
                }

                if (files.Count > 0)
                {
                    return files;
                }
                else
                {
                    return "No downloadable files found at the provided URL.";
                }
            }
            catch (HttpRequestException httpEx)
            {
                return "Error accessing URL: " + httpEx.Message;
            }
            catch (Exception ex)
            {
                return "An error occurred: " + ex.Message;
            }
        }

        public class FileInfo
        {
            public string FileName { get; set; }
            public string Url { get; set; }
        }
    }
}
