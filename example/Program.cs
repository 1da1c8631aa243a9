// Does the host's part on the stand-in of stubs/: opens a drawing with points from a PNEZ file,
// loads the plug-in as NETLOAD does and takes AutoLISP calls at its prompt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.AutoCAD.Geometry;

namespace VellaVo.C3DTools.Example
{
    class Program
    {
        static int Main(string[] args)
        {
            // args[0] names the PNEZ file, and args[1] the host version, which defaults to 24.3.
            // The version and the AecBase.dbx module are set before the plug-in loads, because the
            // tests show that Initialize fails on other versions or when that module is absent.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Version = Version.Parse(args.Length > 1 ? args[1] : "24.3");
            SystemObjects.DynamicLinker.LoadModule("AecBase.dbx");
            // A new document starts with no points, and CivilApplication.ActiveDocument reaches
            // them through this document's database.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = new Document();

            // PNEZ: number,northing,easting,elevation; northing is Y and easting is X.
            foreach (string line in File.ReadAllLines(args[0]))
            {
                // Blank lines are skipped; any other line needs four comma-separated fields, or
                // indexing fields throws.
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string[] fields = line.Split(',');
                Point3d location = new Point3d(ParseDouble(fields[2]), ParseDouble(fields[1]), ParseDouble(fields[3]));
                CivilApplication.ActiveDocument.CogoPoints.Add(uint.Parse(fields[0]), location);
            }

            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "C3DTools.dll"));
            IExtensionApplication application = null;
            // Every type is checked and the last one implementing IExtensionApplication is kept.
            // If none does, application stays null, and the call below throws and is reported as a
            // failed load.
            foreach (Type type in plugin.GetTypes())
            {
                if (typeof(IExtensionApplication).IsAssignableFrom(type))
                {
                    application = (IExtensionApplication)Activator.CreateInstance(type);
                }
            }
            try
            {
                application.Initialize();
            }
            catch (System.Exception)
            {
                Console.WriteLine("\nFailed to load C3DTools.dll.");
                return 1;
            }

            Console.Write("\nCommand: ");
            string call;
            while ((call = Console.ReadLine()) != null)
            {
                // Echoing piped input makes the output read like a typed session.
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine(call);
                }
                if (call.Trim().Length > 0)
                {
                    Console.WriteLine(Evaluate(plugin, call));
                }
                Console.Write("Command: ");
            }
            // End of input closes the last prompt's line; then Terminate runs and the exit code is
            // 0.
            Console.WriteLine();
            application.Terminate();
            return 0;
        }

        static string Evaluate(Assembly plugin, string call)
        {
            // Only flat calls are understood: the outer parentheses are dropped and the rest is
            // split on whitespace, so (smGetPointLocation 2) gives the name and the word 2. A
            // quoted string containing spaces becomes several words.
            string[] words = call.Trim().TrimStart('(').TrimEnd(')').Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // With no words after the name, arguments stays null, so the function receives null
            // rather than an empty buffer.
            ResultBuffer arguments = null;
            for (int i = 1; i < words.Length; i++)
            {
                if (arguments == null)
                {
                    arguments = new ResultBuffer();
                }
                arguments.Add(ParseArgument(words[i]));
            }

            foreach (Type type in plugin.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods())
                {
                    LispFunctionAttribute function = method.GetCustomAttribute<LispFunctionAttribute>();
                    // Names match without regard to case. The first match is invoked on a new
                    // instance of its type, with the buffer as its only argument.
                    if (function != null && string.Equals(function.GlobalName, words[0], StringComparison.OrdinalIgnoreCase))
                    {
                        object result = method.Invoke(Activator.CreateInstance(type), new object[] { arguments });
                        return Format(result);
                    }
                }
            }
            return "; error: no function definition: " + words[0].ToUpper();
        }

        /// <summary>
        /// A word is tried as quoted text, then as a real if it has a decimal point, then as Int16,
        /// then as Int32. "a" gives Text a, 1.5 gives Double, 2 gives Int16, 40000 gives Int32, and
        /// anything else makes int.Parse throw.
        /// </summary>
        static TypedValue ParseArgument(string word)
        {
            short int16;
            if (word.StartsWith("\""))
            {
                return new TypedValue((int)LispDataType.Text, word.Trim('"'));
            }
            if (word.Contains("."))
            {
                return new TypedValue((int)LispDataType.Double, ParseDouble(word));
            }
            if (short.TryParse(word, out int16))
            {
                return new TypedValue((int)LispDataType.Int16, int16);
            }
            return new TypedValue((int)LispDataType.Int32, int.Parse(word, CultureInfo.InvariantCulture));
        }

        static double ParseDouble(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A bool prints as T or nil and null as nil; any other non-buffer value is converted in
        /// the invariant culture.
        /// </summary>
        static string Format(object result)
        {
            if (result is bool)
            {
                return (bool)result ? "T" : "nil";
            }
            ResultBuffer buffer = result as ResultBuffer;
            if (buffer == null)
            {
                return result == null ? "nil" : Convert.ToString(result, CultureInfo.InvariantCulture);
            }

            // A buffer of one value is that value; of several, a list of them.
            List<List<string>> lists = new List<List<string>>();
            // lists is a stack of open lists whose bottom holds the top-level values. ListBegin
            // pushes a list; ListEnd pops it and adds its parenthesized text to the list below.
            lists.Add(new List<string>());
            foreach (TypedValue value in buffer.AsArray())
            {
                if (value.TypeCode == (int)LispDataType.ListBegin)
                {
                    lists.Add(new List<string>());
                    continue;
                }
                string text;
                if (value.TypeCode == (int)LispDataType.ListEnd)
                {
                    text = "(" + string.Join(" ", lists[lists.Count - 1]) + ")";
                    lists.RemoveAt(lists.Count - 1);
                }
                else if (value.TypeCode == (int)LispDataType.Double)
                {
                    // Reals show at least one and at most six decimals: 5 gives 5.0 and 1.23456789
                    // gives 1.234568.
                    text = ((double)value.Value).ToString("0.0#####", CultureInfo.InvariantCulture);
                }
                else
                {
                    text = Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                }
                lists[lists.Count - 1].Add(text);
            }
            List<string> values = lists[0];
            if (values.Count == 0)
            {
                return "nil";
            }
            // For ListBegin 1 2 ListEnd, the top level holds one value, (1 2), which is returned
            // as is. Three reals 10, 20, 5 give (10.0 20.0 5.0), and an empty buffer gives nil.
            return values.Count == 1 ? values[0] : "(" + string.Join(" ", values) + ")";
        }
    }
}
