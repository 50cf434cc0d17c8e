/*
 * Tests the package with xUnit: what its initializer collects, the application's create, update
 * and dispose cycle, and the node's update and keyed-state rules in mutable and immutable
 * contexts. Each test makes its own AppHost.
 */
using System;
using System.Collections.Generic;
using VL.Core;
using VL.Core.CompilerServices;
using VL.Lib.Collections;
using Xunit;
using _VL_Addons_Control_;
using App = _VL_Addons_Control_.__auto.VL_Addons_ControlApplication_OIMZhDQoDIsPVz76LBWGfa;
using Node = _VL_Addons_Control_.Control.MultiFlipFlop_Spectral_J5lgI4UM5voOSHtrkFcrCe;

public class PackageTests
{
    /// <summary>
    /// node is passed by ref because an immutable node can come back as a new instance.
    /// </summary>
    static int Update(ref Node node, params bool[] set)
    {
        node = node.Update(new Spread<bool>(set), out var index);
        return index;
    }

    [Fact]
    public void LoadingThePackageAddsTheCoreLibraryAndItsPath()
    {
        var collector = new DependencyCollector();
        AssemblyInitializer<MjUyfdnCOrkMMjNOJmCcqpInitializer>.Default.CollectDependencies(collector);

        // Loading the package collects exactly one dependency, the core library's initializer, and
        // one path entry, registered under the package's own name.
        Assert.Same(AssemblyInitializer<_VL_CoreLib_.LMFQrbYrtQvO4pn4vSywS3Initializer>.Default, Assert.Single(collector.Dependencies));
        Assert.Equal(("", "VL.Addons.Control"), Assert.Single(collector.Paths));
    }

    [Fact]
    public void ApplicationIsCreatedUpdatedAndDisposed()
    {
        var host = new AppHost();
        var app = App.Create(host.RootContext);
        Assert.Same(app, app.Update());
        ((IDisposable)app).Dispose();
        Assert.Null(AppHost.Current);

        using (host.MakeCurrentIfNone())
        {
            var byDefault = App.CreateDefault();
            Assert.Same(byDefault, byDefault.Update());
            Assert.NotSame(byDefault, App.CreateDefault());

            // While __instanceBeingConstructed__ is set, CreateDefault returns that instance. The
            // field is static, so it is reset before the test goes on; otherwise later calls would
            // keep returning byDefault.
            App.__instanceBeingConstructed__ = byDefault;
            var reentered = App.CreateDefault();
            App.__instanceBeingConstructed__ = null;
            Assert.Same(byDefault, reentered);
        }
    }

    [Fact]
    public void MutableNodeHoldsTheFirstTruePosition()
    {
        var node = Node.Create(new AppHost().RootContext);
        var first = node;

        Assert.Equal(0, node.Index);
        // Index tracks the first true position. false,true,true gives 1; an empty set and an
        // all-false set keep 1; true,false moves it to 0.
        Assert.Equal(1, Update(ref node, false, true, true));
        Assert.Equal(1, Update(ref node));
        Assert.Equal(1, Update(ref node, false, false));
        Assert.Equal(0, Update(ref node, true, false));
        Assert.Same(first, node);
    }

    [Fact]
    public void ImmutableNodeReturnsANewInstanceOnlyWhenTheIndexChanges()
    {
        var node = Node.Create(new NodeContext(new AppHost(), true));
        var first = node;

        // A frame that leaves Index at 0 keeps the same instance. Moving Index to 2 gives a new
        // instance, while first still reads 0.
        Assert.Equal(0, Update(ref node, true));
        Assert.Same(first, node);
        Assert.Equal(2, Update(ref node, false, false, true));
        Assert.NotSame(first, node);
        Assert.Equal(0, first.Index);
        Assert.Equal(2, node.Index);
    }

    [Fact]
    public void StateIsReadAndWrittenByKey()
    {
        var host = new AppHost();
        var index2 = new Dictionary<string, object> { ["Index"] = 2 };
        IVLObject mutable = Node.Create(host.RootContext);
        IVLObject immutable = Node.Create(new NodeContext(host, true));

        // On a mutable node, With writes into the same object and an empty dictionary changes
        // nothing; an unknown key reads as null.
        Assert.Same(mutable, mutable.With(index2));
        Assert.Equal(2, mutable.ReadProperty("Index"));
        Assert.Same(mutable, mutable.With(new Dictionary<string, object>()));
        Assert.Equal(2, mutable.ReadProperty("Index"));
        Assert.Null(mutable.ReadProperty("Other"));

        // On an immutable node, With returns a changed copy and leaves the original at 0. Writing
        // a value the copy already holds returns that same copy.
        var changed = immutable.With(index2);
        Assert.NotSame(immutable, changed);
        Assert.Equal(0, immutable.ReadProperty("Index"));
        Assert.Equal(2, changed.ReadProperty("Index"));
        Assert.Same(changed, changed.With(index2));
    }
}
