/*
 * Runs the built program once as a child process and once loads it by reflection. The first test
 * checks the order in which the engine prints what it was handed: standard library files, then
 * script names, then command-line arguments. The second forces MainClass's static setup, reads its
 * public static list and puts a request straight to its private Resolve handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using NUnit.Framework;

[TestFixture]
public class MainClassTests
{
    [Test]
    public void StartRegistersLibrariesAndRunsScriptsWithArguments()
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", "NVDALogViewerEX.exe one two");
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        Process process = Process.Start(start);
        // Output is read to its end before waiting, so a full pipe cannot stall the child before
        // it exits.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.AreEqual(0, process.ExitCode);
        Assert.AreEqual(new string[] {
            "utopiat.Host.dll", "Produire.Core.dll", "Produire.CoreLibrary.dll", "Produire.SystemInfo.dll",
            "Produire.WinControl.dll", "utopiat.Control.dll", "Produire.Crypto.dll", "Produire.File.dll",
            "Produire.Data.Base.dll", "NVDALogViewerEX.rdrx", "NVDALogViewerEX1.rdrx", "NVDALogViewerEX2.rdrx",
            "NVDALogViewerEX3.rdrx", "one", "two" }, output.Trim().Split('\n'));
    }

    [Test]
    public void ResolveAnswersEmbeddedLibrariesOnly()
    {
        Type main = Assembly.LoadFrom("NVDALogViewerEX.exe").GetType("MainClass");
        // Runs MainClass's static constructor so the list field has been set up before it is read.
        RuntimeHelpers.RunClassConstructor(main.TypeHandle);
        Dictionary<string, Assembly> list = (Dictionary<string, Assembly>)main.GetField("list").GetValue(null);
        string embedded = "Produire.File, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11";
        // Mono matches an assembly already loaded from bytes by its simple name before it asks any
        // handler, so the request for an embedded library is put to Resolve directly.
        MethodInfo resolve = main.GetMethod("Resolve", BindingFlags.NonPublic | BindingFlags.Static);
        Assert.AreSame(list[embedded], resolve.Invoke(null, new object[] { null, new ResolveEventArgs(embedded) }));
        // A library name not in the list is expected to end in FileNotFoundException.
        Assert.Throws<FileNotFoundException>(() => Assembly.Load("Produire.Missing, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"));
    }
}
