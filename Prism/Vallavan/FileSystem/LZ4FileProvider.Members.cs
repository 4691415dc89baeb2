/*
 * Wraps a base provider for LZ4, with level L00_FAST by default.
 */
using K4os.Compression.LZ4;

namespace Vallavan.FileSystem;

public sealed partial class LZ4FileProvider
{
    internal LZ4FileProvider(IFileProvider baseProvider)
    {
        this.baseProvider = baseProvider;
        level = LZ4Level.L00_FAST;
    }
}
