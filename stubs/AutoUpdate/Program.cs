// Stand-in for the robot's updater (Auto_Update.exe): takes the arguments the robot passes
// (-url <update service> -ver <current> -file <program folder> -name <process>), asks the update
// service which package is current, downloads it and unpacks it into the program folder
// (System.IO.Compression: the SharpZipLib written beside it needs libraries that are not).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml.Linq;

class AutoUpdate
{
    static int Main(string[] args)
    {
        var opt = new Dictionary<string, string>();
        for (int i = 0; i + 1 < args.Length; i += 2)
            opt[args[i].TrimStart('-')] = args[i + 1];
        try
        {
            string text = new WebClient { Encoding = Encoding.UTF8 }.DownloadString(opt["url"]);
            string version, package;
            if (text.TrimStart().StartsWith("<"))
            {
                XElement xml = XElement.Parse(text);
                version = (string)xml.Element("version");
                package = (string)xml.Element("url");
            }
            else
            {
                var json = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(text);
                version = Convert.ToString(json["version"]);
                package = Convert.ToString(json["url"]);
            }
            string dir = opt["file"].Trim('"').TrimEnd('\\', '/');
            string zip = Path.GetTempFileName();
            new WebClient().DownloadFile(package, zip);
            using (ZipArchive archive = ZipFile.OpenRead(zip))
                foreach (ZipArchiveEntry entry in archive.Entries.Where(e => e.Name != ""))
                {
                    string target = Path.GetFullPath(Path.Combine(dir, entry.FullName));
                    if (!target.StartsWith(Path.GetFullPath(dir) + Path.DirectorySeparatorChar))
                        throw new InvalidDataException("Invalid zip entry name: " + entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            File.Delete(zip);
            Console.WriteLine("updated " + opt["name"] + " " + opt["ver"] + " -> " + version + " in " + dir);
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("update failed: " + ex.Message);
            return 1;
        }
    }
}
