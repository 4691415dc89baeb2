using System;

namespace Vallavan.Workspace;

// The id of an opened workspace (F# single-case union WorkspaceId of Ulid).
[Serializable]
public sealed record WorkspaceId(Ulid Item);
