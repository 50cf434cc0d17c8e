// Stand-in for the host's runtime (VL.Core): the host, node contexts and patched objects, with only
// the members that src/ calls and what a host needs to make and read them.
using System;
using System.Collections.Generic;
using System.Threading;

namespace VL.Core
{
    public sealed class AppHost
    {
        [ThreadStatic]
        static AppHost current;

        public AppHost()
        {
            RootContext = new NodeContext(this, false);
        }

        public static AppHost Current => current;

        public NodeContext RootContext { get; }

        /// <summary>Makes this host current when none is; the frame's Dispose puts back none.</summary>
        public IDisposable MakeCurrentIfNone()
        {
            var made = current == null;
            if (made)
                current = this;
            return new Frame(made);
        }

        sealed class Frame(bool made) : IDisposable
        {
            public void Dispose()
            {
                if (made)
                    current = null;
            }
        }
    }

    public sealed class NodeContext
    {
        public NodeContext(AppHost appHost, bool isImmutable)
        {
            AppHost = appHost;
            IsImmutable = isImmutable;
        }

        public static NodeContext CurrentRoot => AppHost.Current.RootContext;

        public AppHost AppHost { get; }

        public bool IsImmutable { get; }

        public (string DocumentId, string PersistentId) DefinitionId { get; private init; }

        public NodeContext WithDefinitionId(string documentId, string persistentId)
            => new NodeContext(AppHost, IsImmutable) { DefinitionId = (documentId, persistentId) };
    }

    public interface IVLObject
    {
        IVLObject With(IReadOnlyDictionary<string, object> values);

        object ReadProperty(string key);
    }

    public static class PatchedObject
    {
        static int lastIdentity;

        public static uint NewIdentity() => (uint)Interlocked.Increment(ref lastIdentity);
    }

    public abstract class PatchedObject<T> : IVLObject where T : PatchedObject<T>
    {
        readonly NodeContext context;

        protected PatchedObject()
        {
        }

        protected PatchedObject(NodeContext context, uint identity)
        {
            this.context = context;
            Identity = identity;
        }

        protected PatchedObject(T other) : this(other.context, other.Identity)
        {
        }

        public uint Identity { get; }

        public NodeContext __GetContext__() => context;

        public AppHost __GetAppHost__() => context.AppHost;

        protected abstract IVLObject __With__(IReadOnlyDictionary<string, object> values);

        protected abstract object __ReadProperty__(string key);

        IVLObject IVLObject.With(IReadOnlyDictionary<string, object> values) => __With__(values);

        object IVLObject.ReadProperty(string key) => __ReadProperty__(key);
    }

    public enum SymbolSmell
    {
    }
}

namespace VL.Lib.Collections
{
    /// <summary>An immutable list, built by the host from an array.</summary>
    public sealed class Spread<T>
    {
        internal readonly T[] Items;

        public Spread(params T[] items)
        {
            Items = (T[])items.Clone();
        }
    }
}
