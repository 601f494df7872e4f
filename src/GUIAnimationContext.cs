/*
 * A serializable set of GUI animation contexts, with None declared last rather than first.
 */
using System;

[Serializable]
public enum GUIAnimationContext
{
    Entry,
    Loop,
    Exit,
    EntryReturning,
    ExitReturning,
    Alert,
    None
}
