// Plays the host's part: loads the package, creates its application and one MultiFlipFlop (Spectral)
// node, then runs one frame for each argument.
// Usage: dotnet run --project example -- [--immutable] FRAME...   (FRAME: true/false list, comma-separated)
using System;
using System.Collections.Generic;
using System.Linq;
using VL.Core;
using VL.Core.CompilerServices;
using VL.Lib.Collections;
using _VL_Addons_Control_;
using App = _VL_Addons_Control_.__auto.VL_Addons_ControlApplication_OIMZhDQoDIsPVz76LBWGfa;
using Node = _VL_Addons_Control_.Control.MultiFlipFlop_Spectral_J5lgI4UM5voOSHtrkFcrCe;

// Walks through the package from the host's side. It makes a host current, lists the dependencies
// and paths the package's initializer collects, and configures the host. It then creates the
// application and one node, and feeds the node one frame per argument. Last, it copies the node's
// Index into a new node through With.
var host = new AppHost();
// The frame keeps this host current until the program ends.
using var frame = host.MakeCurrentIfNone();

var collector = new DependencyCollector();
var initializer = AssemblyInitializer<MjUyfdnCOrkMMjNOJmCcqpInitializer>.Default;
initializer.CollectDependencies(collector);
foreach (var dependency in collector.Dependencies)
    Console.WriteLine($"dependency: {dependency.GetType().FullName}");
foreach (var (path, packageName) in collector.Paths)
    Console.WriteLine($"path: \"{path}\" for \"{packageName}\"");
initializer.Configure(host);

var immutable = args.FirstOrDefault() == "--immutable";
// Only the node gets the immutable context; the application always uses the root context.
var context = immutable ? new NodeContext(host, true) : host.RootContext;
var app = App.Create(host.RootContext);
var node = Node.Create(context);

foreach (var arg in args.Skip(immutable ? 1 : 0))
{
    // Empty entries are dropped, so "true,,false" gives two values; any word other than true or
    // false makes bool.Parse throw.
    var set = arg.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(bool.Parse).ToArray();
    app = app.Update();
    var previous = node;
    // Example: with --immutable, the frames true and false,false,true print index 0 with the same
    // instance, then index 2 with a new instance.
    node = node.Update(new Spread<bool>(set), out var index);
    Console.WriteLine($"[{arg}] -> Index_Out {index}, {(ReferenceEquals(node, previous) ? "same" : "new")} instance");
}

var state = ((IVLObject)node).ReadProperty("Index");
IVLObject restored = Node.Create(context);
// With can return a different instance when the context is immutable, so its result replaces
// restored.
restored = restored.With(new Dictionary<string, object> { ["Index"] = state });
Console.WriteLine($"restored Index: {restored.ReadProperty("Index")}");

((IDisposable)app).Dispose();
((IDisposable)node).Dispose();
((IDisposable)restored).Dispose();
