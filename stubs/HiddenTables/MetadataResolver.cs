// Stand-in for the obfuscator's run-time type lookup of VALLEVEX (Lookups2.MetadataResolver):
// a metadata token is resolved in the module of the assembly that asks.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Lookups2
{
    public static class MetadataResolver
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RuntimeTypeHandle GetTypeHandleFromToken(int token)
        {
            return Assembly.GetCallingAssembly().ManifestModule.ResolveType(token).TypeHandle;
        }
    }
}
