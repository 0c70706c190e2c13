// Stand-in for the http package repository, which can't be had here: serves the package zips of a
// folder on http://localhost:<port>/ until it is stopped. A version id is found through the Id in
// each zip's package.json; the folder is read at each request.
//   PackageRepository.exe <folder> <port>
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace PackageRepository
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + args[1] + "/");
            listener.Start();
            Console.WriteLine("Serving {0} on http://localhost:{1}/", args[0], args[1]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Answer(args[0], context.Request, context.Response);
            }
        }

        // api/Packages/GetPackage: the package.json; api/Packages/GetPackagePayload: the zip
        private static void Answer(string folder, HttpListenerRequest request, HttpListenerResponse response)
        {
            string versionId = request.QueryString["packageVersionId"];
            string path = request.Url.AbsolutePath.TrimEnd('/');
            byte[] body = null;
            foreach (string zipFile in Directory.GetFiles(folder, "*.zip"))
            {
                string packageJson = ReadPackageJson(zipFile);
                if (packageJson != null && string.Equals((string)JObject.Parse(packageJson)["Id"], versionId, StringComparison.OrdinalIgnoreCase))
                {
                    if (path.Equals("/api/Packages/GetPackage", StringComparison.OrdinalIgnoreCase))
                    {
                        response.ContentType = "application/json";
                        body = Encoding.UTF8.GetBytes(packageJson);
                    }
                    else if (path.Equals("/api/Packages/GetPackagePayload", StringComparison.OrdinalIgnoreCase))
                    {
                        response.ContentType = "application/zip";
                        body = File.ReadAllBytes(zipFile);
                    }
                    break;
                }
            }

            if (body == null)
            {
                response.StatusCode = 404;
            }
            else
            {
                response.OutputStream.Write(body, 0, body.Length);
            }
            response.Close();
        }

        private static string ReadPackageJson(string zipFile)
        {
            using (ZipArchive zip = ZipFile.OpenRead(zipFile))
            {
                ZipArchiveEntry entry = zip.GetEntry("package.json");
                if (entry == null)
                {
                    return null;
                }
                using (StreamReader reader = new StreamReader(entry.Open()))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
