// Stand-in for the obfuscator's run-time type lookup of ECGalgProc
// (MetadataHelpers.MetadataTokenResolver): a metadata token is resolved in the module of the
// assembly that asks.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace MetadataHelpers
{
    public static class MetadataTokenResolver
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RuntimeTypeHandle GetTypeHandle(int token)
        {
            return Assembly.GetCallingAssembly().ManifestModule.ResolveType(token).TypeHandle;
        }
    }
}
