/*
 * Shared HTTP and formatting helpers resolve storage paths through the platform's IFileOperations
 * service and wrap HttpClient calls. The GET and POST helpers share one auth flow: they read a
 * saved OAuth JSON from PATH.AUTH, add its access_token as a Bearer header, and wipe that file
 * whenever the server answers 401. Every request helper catches all exceptions and returns null,
 * so callers must null-check rather than catch. The extension methods format responses, text and
 * dates for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Solrebex.Services;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Solrebex
{
    public class PATH
    {
        /// <summary>
        /// Static initializers run in textual order, so fo is resolved before DATA and GALLERY call
        /// into it on first use of PATH.
        /// </summary>
        static IFileOperations fo = DependencyService.Get<IFileOperations>();
        public static string DATA = fo.GetPersonalDirectory() + "/DATA";
        /// <summary>
        /// Holds the serialized OAuth response that the request helpers read and that a 401
        /// response blanks.
        /// </summary>
        public static string AUTH = PATH.DATA + "/auth.bin";
        public static string GALLERY = fo.GetCameraDirectory();
    }

    public static class Helpers
    {
        /// <summary>
        /// Returns the response only for 200 or 400 and returns null for any other status, a
        /// timeout or an exception, so a 400 body stays readable by the caller.
        /// </summary>
        public async static Task<HttpResponseMessage> GetWebRequest(string url, int timeout = 10, bool requireAuth = false, bool allowAnonym = false)
        {
            try
            {
                using (HttpClient handler = new HttpClient())
                {
                    var fo = DependencyService.Get<IFileOperations>();

                    if (requireAuth)
                    {
                        var strJson = await fo.ReadFile(PATH.AUTH);
                        // An empty file or a lone newline counts as logged out; with allowAnonym
                        // set, the request still goes out without a token.
                        if(string.IsNullOrEmpty(strJson) || strJson == "\n")
                        {
                            var ret = new HttpResponseMessage(System.Net.HttpStatusCode.Unauthorized);
                            if (!allowAnonym)
                            {
                                return ret;
                            }
                        } 

                        // A null deserialization result leaves the request without an
                        // Authorization header.
                        var resp = Newtonsoft.Json.JsonConvert.DeserializeObject<Solrebex.Shared.OAuthResponse>(strJson);
                        if (resp != null)
                        {
                            var token = resp.access_token;
                            handler.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                        } 
                    }

                    handler.Timeout = TimeSpan.FromSeconds(timeout);
                    var res = await handler.GetAsync(url);
                    if (res.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // Clearing the stored token makes later requireAuth calls see a logged-out
                        // state.
                        fo.SaveStringToFile(PATH.AUTH, string.Empty);
                    }
                    if (res.StatusCode == System.Net.HttpStatusCode.OK || res.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    {
                        return res;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        public async static Task<HttpResponseMessage> PostWebRequest(string url, string data, bool isJson = false, int timeout = 10, bool requireAuth = false, bool showloading = true)
        {
            try
            {
                using (var handler = new HttpClient())
                {                    
                    var fo = DependencyService.Get<IFileOperations>();
                    
                    if (requireAuth)
                    {
                        var strJson = await fo.ReadFile(PATH.AUTH);
                        // Unlike the GET helper, a missing token here always short-circuits with a
                        // locally built 401 and no request is sent.
                        if (string.IsNullOrEmpty(strJson) || strJson == "\n")
                            return new HttpResponseMessage(System.Net.HttpStatusCode.Unauthorized);
                        var token = Newtonsoft.Json.JsonConvert.DeserializeObject<Solrebex.Shared.OAuthResponse>(strJson).access_token;
                        handler.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    }

                    handler.Timeout = TimeSpan.FromSeconds(timeout);
                    // isJson switches the body's media type; otherwise data is expected to be
                    // already URL-encoded.
                    var content = new StringContent(data, Encoding.UTF8, isJson ? "application/json" : "application/x-www-form-urlencoded");
                    var res = await handler.PostAsync(url, content);

                    if (res.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        fo.SaveStringToFile(PATH.AUTH, string.Empty);
                    }

                    if(res.StatusCode == System.Net.HttpStatusCode.OK || res.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    {
                        return res;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Unlike the other helpers, this succeeds on any 2xx status and sends no Authorization
        /// header.
        /// </summary>
        public async static Task<HttpResponseMessage> PostImage(string url, string filepath, string dest = null, int timeout = 20)
        {
            try
            {
                IFileOperations sv = DependencyService.Get<IFileOperations>();
                using (HttpClient handler = new HttpClient())
                {
                    var imgData = sv.ReadFileAsStream(filepath);
                    if (imgData == null)
                        return null;

                    // Disposing the form closes the file stream it carries.
                    using (var form = new MultipartFormDataContent())
                    {
                        // The field name and file name are wrapped in literal quotes inside the
                        // multipart headers.
                        form.Add(imgData.Content, "\"file\"", $"\"{imgData.FileName}\"");
                        // The optional dest value travels as an extra form field named idproject.
                        if (!string.IsNullOrEmpty(dest)) form.Add(new StringContent(dest), "idproject");

                        handler.Timeout = TimeSpan.FromSeconds(timeout);
                        var res = await handler.PostAsync(url, form);
                        if (res.IsSuccessStatusCode)
                        {
                            return res;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }

    public static class Extensions
    {
        public static string GetResult(this System.Net.Http.HttpResponseMessage response)
        {
            // Blocks the calling thread until the body is read.
            return response.Content.ReadAsStringAsync().Result;
        }

        public static string Limit(this string str, int limit = 20)
        {
            // Split() breaks on any whitespace, so repeated spaces yield empty entries that count
            // toward the limit; for "a b c" with limit 2 the result is "a b ...".
            string[] wordArray = str.Split();

            return string.Join(" ", wordArray.Take(limit)) + (wordArray.Count() > limit ? " ..." : "");
        }

        public static string ToRelativeDateString(this DateTime value)
        {
            var oSpan = DateTime.UtcNow.Subtract(value);
            var TotalMinutes = oSpan.TotalMinutes;
            var suffix = " yang lalu";

            if (TotalMinutes < 0.0)
            {
                TotalMinutes = Math.Abs(TotalMinutes);
                suffix = " dari sekarang";
            }

            // Keys are upper bounds in minutes, kept in ascending order by SortedList; the
            // double.MaxValue entry ensures some bucket always matches.
            var aProx = new SortedList<double, Func<string>>() {
                {0.75, () => "kurang dari semenit"},
                {1.50, () =>  "sekitar semenit"},
                {45,   () =>  $"{Math.Round(TotalMinutes)} menit"},
                {90,   () =>  "sekitar satu jam"},
                {1440, () =>  $"sekitar {Math.Round(Math.Abs(oSpan.TotalHours))} jam"},
                {2880, () =>  "sehari"},
                {43200, () =>  $"{Math.Floor(Math.Abs(oSpan.TotalDays))} hari"},
                {86400, () =>  "sekitar sebulan"},
                {525600, () =>  $"{Math.Floor(Math.Abs(oSpan.TotalDays/30))} bulan"},
                {1051200, () =>  "sekitar setahun"},
                {double.MaxValue, () =>  $"{Math.Floor(Math.Abs(oSpan.TotalDays/365))} tahun"}
            };

            // Picks the first bound above the span; for 100 minutes, 90 fails and 1440 matches,
            // giving "sekitar 2 jam" (1.67 hours rounded) plus the suffix.
            return aProx.First(n => TotalMinutes < n.Key).Value.Invoke() + suffix;
        }
    }
}
