namespace Vallavan.License;

/// The direction of a flow from a node: into it or out of it. The graph client names the directions
/// In and Out, the insights Incoming and Outgoing; both name the same two values.
public enum FlowDirection
{
    In,
    Out,
    /// <summary>
    /// These are aliases. Incoming has the same value as In, and Outgoing the same as Out.
    /// </summary>
    Incoming = In,
    Outgoing = Out,
}
