// The AutoCAD stand-in's console program: "acad.exe ASSEMBLY..." loads each assembly as AutoCAD
// loads a plug-in, then runs each command typed on standard input, one a line, until the end of
// input. An error in a plug-in or command is printed and the session goes on.
using System;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            foreach (string path in args)
            {
                Console.WriteLine("Loading " + path);
                Report(() => CommandHost.Load(Assembly.LoadFrom(Path.GetFullPath(path))));
            }
            string line;
            while (true)
            {
                Console.Write("\nCommand: ");
                if ((line = Console.In.ReadLine()) == null)
                {
                    return 0;
                }
                Console.WriteLine(line);
                if (line.Trim().Length > 0)
                {
                    Report(() => CommandHost.Run(line.Trim()));
                }
            }
        }

        private static void Report(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception cause = e.GetBaseException();
                Console.WriteLine("Error: " + cause.GetType().FullName + ": " + cause.Message);
            }
        }
    }
}
