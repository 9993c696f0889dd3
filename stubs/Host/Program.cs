// Stand-in for the web server's front end: reads commands from standard input, one a line, and
// drives the applets through WebHost, printing what happened.
using System;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Host
{
    public static class Program
    {
        public static int Main(string[] p_sArgs)
        {
            if (p_sArgs.Length != 1)
            {
                Console.Error.WriteLine("usage: Welririx.Host.exe <data file>   (commands on standard input: open, set, select, click, close, show)");
                return 2;
            }
            using (WebHost l_objHost = new WebHost(p_sArgs[0], Console.Out))
            {
                string l_sLine;
                while ((l_sLine = Console.ReadLine()) != null)
                {
                    string[] l_sWords = l_sLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (l_sWords.Length == 0 || l_sWords[0].StartsWith("#"))
                    {
                        continue;
                    }
                    Console.WriteLine("> " + l_sLine);
                    string[] l_sRest = l_sWords.Skip(l_sWords.Length > 1 ? 2 : 1).ToArray();
                    Result l_objResult;
                    switch (l_sWords[0] + (l_sWords.Length > 1 ? "" : "!"))
                    {
                        case "open": l_objResult = l_objHost.Open(l_sWords[1], l_sRest); break;
                        case "set": l_objResult = l_objHost.Set(l_sWords[1], string.Join(" ", l_sRest)); break;
                        case "select": l_objResult = l_objHost.Select(l_sWords[1], Converter.CastToInt(l_sRest.FirstOrDefault())); break;
                        case "click": l_objResult = l_objHost.Click(l_sWords[1], l_sRest); break;
                        case "close!": l_objResult = l_objHost.Close(); break;
                        case "show!": Console.Write(l_objHost.Show()); l_objResult = Result.Success; break;
                        default: l_objResult = Result.Error("Unknown command; use open, set, select, click, close or show."); break;
                    }
                    foreach (string l_sMessage in l_objResult.Messages)
                    {
                        Console.WriteLine((l_objResult.IsSuccess ? "note: " : "error: ") + l_sMessage);
                    }
                }
            }
            return 0;
        }
    }
}
