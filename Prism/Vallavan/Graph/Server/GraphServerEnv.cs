/*
 * Exposes the graph server paths computed in ServerPaths and checks that the server directory and
 * its JAR file exist.
 */
using System.IO;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace Vallavan.Graph.Server;

/// <summary>
/// Provides information on how to invoke the Graph Server.
/// </summary>
[RequireQualifiedAccess]
public static partial class GraphServerEnv
{
    public static string GraphServerPath => DispatchSupport.ServerPaths.ServerRoot;

    public static string TempDataPath => DispatchSupport.ServerPaths.TempDataDir;

    public static string JarFilePath => DispatchSupport.ServerPaths.JarFile;

    public static void validate()
    {
        // The directory is checked first, so a missing root reports the directory rather than the
        // JAR; each failure throws GraphServerEnvException naming the path.
        if (!Directory.Exists(GraphServerPath))
            throw new GraphServerEnvException("Path not found " + GraphServerPath);

        if (!File.Exists(JarFilePath))
            throw new GraphServerEnvException("JAR file not found " + JarFilePath);
    }
}
