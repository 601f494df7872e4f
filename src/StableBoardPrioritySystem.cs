/*
 * A ScriptableObject that maps mechanic type names to EventPriority values. A default list holds
 * the mechanics, and named special-case lists hold overrides. GetPriority reads the active special
 * case name from the SWGame singleton's Logic. It looks there first, then falls back to the
 * default list, and finally creates a new EventPriority, logging which of the three tiers
 * answered. Every lookup is a linear scan that uses an exact, case-sensitive string Equals and
 * returns the first match. Entries need non-null names, or the comparison throws.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using System;
using System.Collections.Generic;
using UnityEngine;

#region PriorizedStableBoardAttribute
/// <summary>
/// A marker attribute with no members; no AttributeUsage is declared, so it can be applied to any
/// target.
/// </summary>
public class PriorizedStableBoard : System.Attribute
{
}
#endregion PriorizedStableBoardAttribute

public class StableBoardPrioritySystem : ScriptableObject
{
    /// <summary>
    /// Pairs a mechanic type name with its EventPriority; the one-argument constructor starts with
    /// a fresh default EventPriority.
    /// </summary>
    [Serializable]
    public class StableBoardPriorityClass
    {
        public string name;
        public EventPriority priority;

        public StableBoardPriorityClass(string _name)
        {
            name = _name;
            priority = new EventPriority();
        }

        public StableBoardPriorityClass(string _name, EventPriority _priority)
        {
            name = _name;
            priority = _priority;
        }
    }

    /// <summary>
    /// A named group of overrides, which GetSpecialCasePriority searches whenever its name matches
    /// the game's active special case.
    /// </summary>
    [Serializable]
    public class SpecialCaseStableBoardPriorityClass
    {
        public string name;
        public List<StableBoardPriorityClass> cases;
        public bool editorShow;

        public SpecialCaseStableBoardPriorityClass(string _name)
        {
            name = _name;
            cases = new List<StableBoardPriorityClass>();
        }

        public SpecialCaseStableBoardPriorityClass(string _name, List<StableBoardPriorityClass> _cases)
        {
            name = _name;
            cases = _cases;
        }
    }

    [SerializeField]
    public List<StableBoardPrioritySystem.StableBoardPriorityClass> mechanics;
    [SerializeField]
    public List<StableBoardPrioritySystem.SpecialCaseStableBoardPriorityClass> specialCases;

    public StableBoardPrioritySystem()
    {
        // Both lists start empty rather than null, so lookups on a new instance find nothing
        // instead of throwing.
        mechanics = new List<StableBoardPrioritySystem.StableBoardPriorityClass>();
        specialCases = new List<StableBoardPrioritySystem.SpecialCaseStableBoardPriorityClass>();
    }

    public bool Contains(string mechanicTypeName)
    {
        // Only the default mechanics list is checked; special cases are ignored here.
        foreach (StableBoardPriorityClass c in mechanics)
        {
            if (c.name.Equals(mechanicTypeName))
            {
                return true;
            }
        }
        return false;
    }

    public EventPriority GetPriority(string typeName)
    {
        // Resolution runs in three tiers and never returns null. For example, suppose the active
        // special case has no entry for typeName but mechanics does: the special-case lookup
        // returns null, and the default entry is returned and logged as DEFAULT.
        EventPriority priority = null;

        // The result depends on game state at call time, because the active special case is read
        // from the singleton on every call.
        string specialCaseName = Singleton<SWGame>.Instance.Logic.StableBoardSpecialCase;
        // A null or empty name means no special case is active, so the lookup goes straight to the
        // defaults.
        if (specialCaseName != null && specialCaseName != "")
        {
            priority = GetSpecialCasePriority(specialCaseName, typeName);
            if (priority != null)
            {
                Debug.Log("PRIORITYSYSTEM - " + typeName + " (SPECIAL CASES) -> " + priority.ToString());
            }
        }

        // Also reached when a special case is active but lists no entry for typeName.
        if (priority == null)
        {
            priority = GetDefaultPriority(typeName);
            if (priority != null)
            {
                Debug.Log("PRIORITYSYSTEM - " + typeName + " (DEFAULT) -> " + priority.ToString());
            }
        }

        if (priority == null)
        {
            // The fallback is a new instance on each call and is never added to mechanics, so
            // later calls log NOT FOUND again.
            priority = new EventPriority();
            Debug.Log("PRIORITYSYSTEM - " + typeName + " (NOT FOUND) -> " + priority.ToString());
        }

        return priority;
    }

    protected EventPriority GetDefaultPriority(string typeName)
    {
        foreach (StableBoardPriorityClass c in mechanics)
        {
            if (c.name.Equals(typeName))
            {
                // Returns the stored object rather than a copy, so changes made by a caller alter
                // the asset's data.
                return c.priority;
            }
        }
        return null;
    }

    protected EventPriority GetSpecialCasePriority(string specialCaseName, string typeName)
    {
        // Every special case with a matching name is scanned, not just the first. Within them, the
        // first entry matching typeName wins.
        foreach (SpecialCaseStableBoardPriorityClass sCase in specialCases)
        {
            if (sCase.name.Equals(specialCaseName))
            {
                foreach (StableBoardPriorityClass c in sCase.cases)
                {
                    if (c.name.Equals(typeName))
                    {
                        return c.priority;
                    }
                }
            }
        }

        return null;
    }

    public bool ContainsSpecialCase(string typeName)
    {
        // Checks all special cases regardless of which one is active, and returns true if any of
        // them lists typeName.
        foreach (SpecialCaseStableBoardPriorityClass sCase in specialCases)
        {
            foreach (StableBoardPriorityClass c in sCase.cases)
            {
                if (c.name.Equals(typeName))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public SpecialCaseStableBoardPriorityClass GetSpecialCase(string name)
    {
        // Returns the first special case whose name matches exactly, or null when none matches.
        foreach (SpecialCaseStableBoardPriorityClass sCase in specialCases)
        {
            if (sCase.name.Equals(name))
            {
                return sCase;
            }
        }
        return null;
    }
}
