// Stand-in for the script runtime's core library, which can't be had here. It holds only what
// MainClass calls; its engine interprets no script and prints what it was handed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Produire.Parser;
using Produire.TypeModel;

namespace Produire.TypeModel
{
    public class PluginManager
    {
        static Dictionary<string, Assembly> assemblies;
        internal List<string> standardFiles = new List<string>();

        public static Dictionary<string, Assembly> GetResourceAssemblies(Dictionary<string, Assembly> list)
        {
            assemblies = list;
            return assemblies;
        }

        // The stand-in has no base library of its own to load.
        public static void LoadBaseLibrary() { }

        public void LoadAsStandard(Assembly assembly, string fileName)
        {
            standardFiles.Add(fileName);
        }
    }
}

namespace Produire.Parser
{
    public class SourceUnit
    {
        internal List<string> names = new List<string>();
        internal List<string> texts = new List<string>();

        public static SourceUnit Load(Assembly assembly, string rootName, string[] fileNames)
        {
            SourceUnit unit = new SourceUnit();
            foreach (string fileName in fileNames)
            {
                Stream stream = assembly.GetManifestResourceStream(rootName + "." + fileName);
                if (stream == null)
                    throw new FileNotFoundException("Script not found in " + assembly.GetName().Name, rootName + "." + fileName);
                using (StreamReader reader = new StreamReader(stream))
                    unit.texts.Add(reader.ReadToEnd());
                unit.names.Add(fileName);
            }
            return unit;
        }
    }
}

namespace Produire
{
    public class ScriptEngine
    {
        public string[] ApplicationArguments { get; set; }

        // The stand-in has nothing to prepare here.
        public void SetDreamer() { }

        public void Run(SourceUnit unit, PluginManager plugin)
        {
            foreach (string fileName in plugin.standardFiles) Console.WriteLine(fileName);
            foreach (string name in unit.names) Console.WriteLine(name);
            foreach (string argument in ApplicationArguments) Console.WriteLine(argument);
        }
    }
}
