using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using EPortoCoreLib.Classes;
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

        private static PostageServer.PostageServer server;

        /// <summary>
        /// The stand-in service, started once on a free loopback port; ServiceUrl points at it.
        /// </summary>
        internal static PostageServer.PostageServer Server
        {
            get
            {
                if (server == null)
                {
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                    ServiceUrl = "http://127.0.0.1:" + port + "/";
                    server = new PostageServer.PostageServer(ServiceUrl, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
                    server.Start();
                }
                User.Instance.ServiceUrl = ServiceUrl;
                return server;
            }
        }

        internal static string ServiceUrl { get; private set; }
    }
}
