// Stand-in for two programs the SDK starts: the login browser cefBelreNiaSDK.exe and the
// launcher's UpdateChecker.exe (the same program, laid out under both names). It prints its own
// name and arguments, and appends that line to the file STANDIN_LOG names, when set. As the
// browser it fetches the address inside <arg>...</arg> and prints the answer it would post to
// window <parent>; that window message cannot cross processes here.
using System;
using System.IO;
using System.Net;

namespace HostStandIn
{
    class Program
    {
        static int Main(string[] args)
        {
            string name = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
            string line = name + " " + string.Join(" ", args);
            Console.WriteLine(line);
            string log = Environment.GetEnvironmentVariable("STANDIN_LOG");
            if (!string.IsNullOrEmpty(log))
                File.AppendAllText(log, line + Environment.NewLine);

            string address = Tag(line, "arg");
            if (!name.Equals("cefBelreNiaSDK.exe", StringComparison.OrdinalIgnoreCase) || address == null)
                return 0;

            try
            {
                string answer = new WebClient().DownloadString(address);
                Console.WriteLine("answer for window " + Tag(line, "parent") + ": " + answer);
            }
            catch (WebException e)
            {
                Console.WriteLine("browser error: " + e.Message);
                return 1;
            }
            return 0;
        }

        static string Tag(string text, string tag)
        {
            int start = text.IndexOf("<" + tag + ">");
            int end = text.IndexOf("</" + tag + ">");
            if (start < 0 || end < start)
                return null;
            start += tag.Length + 2;
            return text.Substring(start, end - start);
        }
    }
}
