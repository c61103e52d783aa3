/*
 * Fills the public static delegate fields of a type with delegates built from methods found by
 * metadata token. The static constructor warms up the bootstrapper and stores the manifest module
 * of an assembly located through MetadataTokenResolver. ResolveAndBindMember then resolves the
 * type and each method token against that one module.
 */
using System;
using System.Reflection;
using Bootstrap;
using MetadataHelpers;

namespace App.Reflection
{
    partial class MemberBinder
    {
        /// <summary>
        /// Every token lookup in ResolveAndBindMember goes through this module, so the target type
        /// and its methods must be defined in it.
        /// </summary>
        internal static Module ResolverModule;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ResolveAndBindMember(int typemdt)
        {
            Type klass; FieldInfo field; MethodInfo meth;
            FieldInfo[] fi;

            // Adds the TypeDef table prefix to a row index, so a typemdt of 5 gives token
            // 0x02000005.
            klass = ResolverModule.ResolveType(0x02000000 + typemdt);
            // GetFields with no arguments returns only public fields, so non-public fields are
            // never bound.
            fi = klass.GetFields();

            for (int j = 0; j < fi.Length; j++)
            {
                field = fi[j];

                // The method token is the field's own token plus 0x6000000, so field 0x04000005
                // yields 0x0A000005. The resolved member must be a MethodInfo, or the cast throws.
                meth = (MethodInfo)ResolveMethod2(ResolverModule, GetMetadataToken(field) + 0x6000000);

                // A null target means the fields must be static, and klass must be a delegate type
                // compatible with meth, or CreateDelegate throws.
                field.SetValue(null, Delegate.CreateDelegate(klass, meth));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MemberBinder()
        {
            Bootstrapper.Warmup();
            BindInstance(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static MemberBinder()
        {
            EnsureInitialized();
            // The module is resolved once, and every later bind reuses it.
            ResolverModule = Type.GetTypeFromHandle(MetadataTokenResolver.GetTypeHandle(33554460)).Assembly.ManifestModule;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetMetadataToken(object member)
        {
            return ((MemberInfo)member).MetadataToken;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ResolveMethod2(object module, int token)
        {
            return ((Module)module).ResolveMethod(token);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnsureInitialized()
        {
            Bootstrapper.Warmup();
        }

        /// <summary>
        /// A MemberBinder has no instance delegate fields, so there is nothing to bind.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void BindInstance(object instance)
        {
        }

        internal delegate void FieldAction(object o);
    }
}
