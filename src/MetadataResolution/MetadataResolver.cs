/*
 * Resolves metadata tokens into runtime type and field handles against the first module of its own
 * assembly, which the static constructor captures before any lookup runs.
 */
using System;
using System.Runtime.CompilerServices;
using NoOpStubs;

namespace MetadataResolution
{
	internal class MetadataResolver
	{
		internal static ModuleHandle HostModule;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static RuntimeTypeHandle GetTypeHandle(int token)
		{
			// The token is read in HostModule's scope, so it must come from that module's
			// metadata.
			return HostModule.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static RuntimeFieldHandle GetFieldHandle(int token)
		{
			return HostModule.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MetadataResolver()
		{
			Sentinel.Touch();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static MetadataResolver()
		{
			Sentinel.Touch();
			HostModule = typeof(MetadataResolver).Assembly.GetModules()[0].ModuleHandle;
		}
	}
}
