using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace EPorto.Tests
{
    /// <summary>
    /// Points the add-in's folder (application data, XDG_CONFIG_HOME under Mono) at a temporary
    /// folder before any test runs.
    /// </summary>
    internal static class TestEnvironment
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            string folder = Path.Combine(Path.GetTempPath(), "eporto-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }
    }
}
