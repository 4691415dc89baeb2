/*
 * Computes the graph server's root, temp data and JAR paths once, in the static constructor; a
 * target environment tag of 2 picks common application data, and any other tag picks the dev
 * solution tree.
 */
using System.IO;
using Vallavan.Basis;
using Vallavan.Graph.Server;

namespace DispatchSupport;

internal static class ServerPaths
{
    internal static readonly string ServerRoot;

    internal static readonly string TempDataDir;

    internal static readonly string JarFile;

    internal static int Marker;

    static ServerPaths()
    {
        string serverRoot;
        if (PrismEnv.TargetEnvironment.Tag == 2)
            serverRoot = Path.Join(PrismEnv.CommonApplicationDataPath, "GraphServer");
        else
            serverRoot = Path.Join(Path.Join(PrismEnv.DevSolutionRoot, "Graph.Server"), "target");

        ServerRoot = serverRoot;
        TempDataDir = Path.Join(PrismEnv.LocalApplicationDataPath, "CodeGraph-Temp");
        // Must run after ServerRoot is assigned, because GraphServerPath reads ServerRoot back and
        // would otherwise see null.
        JarFile = Path.Combine(GraphServerEnv.GraphServerPath, "graph-server-main.jar");
    }
}
